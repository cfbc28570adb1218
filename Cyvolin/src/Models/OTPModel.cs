using System;

namespace Cyvolin.Models
{
    /// <summary>
    /// One-time-password check request; the code is held as an int.
    /// </summary>
    public class OTPModel
    {

        /// <summary>
        /// Given by the server when the code is generated; the check names the code by it.
        /// </summary>
        public Guid GUID { get; set; }
        public int? UserID { get; set; }
        public int OTP { get; set; }
        public string DeviceUniqueID { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public OTPModel()
        {

        }
    }
    /// <summary>
    /// Expiry is reported apart from success.
    /// </summary>
    public class OTPResult
    {
        public bool IsSuccessful { get; set; }
        public bool IsExpired { get; set; }

        public OTPResult()
        {

        }
    }
}
