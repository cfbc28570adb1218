/*
 * Holds one count as a whole number: IncrementalCount, an int.
 */
namespace Cyvolin.Models
{
    public class UserCommentCount
    {

        public int IncrementalCount { get; set; }
    }
}
