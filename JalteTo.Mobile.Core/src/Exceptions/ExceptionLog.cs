using System;
using JalteTo.Mobile.Core.Models.Base;
using Xamarin.Forms;

namespace JalteTo.Mobile.Core.Exceptions
{
    public class ExceptionLog : BaseModel
    {
        /// <summary>
        /// DeviceRegistrationID
        /// </summary>
        public int DeviceRegistrationID { get; set; }

        /// <summary>
        /// UserID
        /// </summary>
        public int UserID { get; set; }
        
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }
        
        /// <summary>
        /// StackTrace
        /// </summary>
        public string StackTrace { get; set; }

        /// <summary>
        /// ExtraInfo
        /// </summary>
        public string ExtraInfo { get; set; }
        
        /// <summary>
        /// LogDate
        /// </summary>
        public DateTimeOffset LogDate { get; set; }

        /// <summary>
        /// IsSynced
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// SyncedDate
        /// </summary>
        public DateTime? SyncedDate { get; set; }

        /// <summary>
        /// ExceptionType
        /// </summary>
        public string ExceptionType { get; set; }

        /// <summary>
        /// SystemApplicationID
        /// </summary>
        public int SystemApplicationID { get; set; }

        /// <summary>
        /// Application.Current must be a BaseApp, or the cast gives null and reading UserID throws.
        /// </summary>
        public ExceptionLog()
        {
            // SystemApplicationID is fixed at 4 for every record made by this constructor.
            SystemApplicationID = 4;
            UserID = (Application.Current as Base.BaseApp).UserID;

        }
    }
}
