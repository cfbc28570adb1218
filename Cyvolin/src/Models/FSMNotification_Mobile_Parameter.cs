/*
 * Bundles a user ID, Skip/Take paging values, an optional read time and notification IDs into one
 * request object. Skip and Take default to 0.
 */
using System;

namespace Cyvolin.Models
{
    public class FSMNotification_Mobile_Parameter
    {

        public int UserID { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
        public DateTimeOffset? ReadAt { get; set; }
        public int FSMNotificationDetailID { get; set; }
        public int FSMNotificationID { get; set; }

        public FSMNotification_Mobile_Parameter()
        {
        }
    }
}
