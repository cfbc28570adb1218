/*
 * An internal class with no members beyond an empty constructor.
 */
namespace Cyvolin.Models
{
    class GoogleProfile
    {
        public GoogleProfile()
        {
        }
    }
}
