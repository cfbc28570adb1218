/*
 * Posted by UserService.ChangePasswordAsync, whose reply is read back into this type: passwords, a
 * recovery-mode OTP, and validity and success flags.
 */
namespace Cyvolin.Models
{
    public class ChangePasswordParameter
    {
        public int UserID { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
        public bool IsRecoveryMode { get; set; }
        public string OTP { get; set; }
        public bool IsOTPValid { get; set; }
        public bool IsCurrentPasswordValid { get; set; }
        public bool IsSuccessful { get; set; }
    }
}
