/*
 * Holds the fields of an Apple sign-in account as plain settable strings, with no behaviour of its
 * own.
 */
namespace Cyvolin.Models
{
    public class AppleAccount
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public string RealUserStatus { get; set; }
        public string UserId { get; set; }

        public AppleAccount()
        {
        }
    }
}
