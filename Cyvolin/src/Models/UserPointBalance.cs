/*
 * Holds a user's point total as a decimal value.
 */
namespace Cyvolin.Models
{
    public class UserPointBalance
    {
        public decimal PointBalance { get; set; }
    }
}
