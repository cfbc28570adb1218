/*
 * Payload for a login session. The constructor stamps the application ID from Definitions and a
 * device identifier from Functions.GetDeviceUniqueId. Any failure while building it is logged and
 * rethrown, so the session cannot be created at all if the device ID cannot be read.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using System;

namespace Cyvolin.Models
{
    public class UserSession
    {
        public Guid? UserSessionGUID { get; set; }
        public int UserID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public string DeviceUniqueID { get; set; }

        public DateTimeOffset? LoginDate { get; set; }
        public DateTimeOffset? LogoutDate { get; set; }
        public int StatusID { get; set; }
        public int SystemApplicationID { get; set; }
        /// <summary>
        /// Stored as a byte, so only values from 0 to 255 fit.
        /// </summary>
        public byte SystemLoginTypeID { get; set; }

        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? ModifiedDate { get; set; }
        public string Remarks { get; set; }

        public User User { get; set; }

        public UserSession() : base()
        {
            try
            {
                SystemApplicationID = Definitions.SystemApplicationID;
                DeviceUniqueID = Functions.GetDeviceUniqueId();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            };
        }
    }
}
