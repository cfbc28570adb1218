using System;

namespace JalteTo.Mobile.Core.Models.Base
{
    /// <summary>
    /// A model the user creates and owns, kept as a table row: who created it, when, and whether
    /// it is deleted.
    /// </summary>
    public class BaseModelTable : BaseModel
    {
        public int CreatedBy { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        /// <summary>
        /// When the row was made on the device, which can be before it reaches the server.
        /// </summary>
        public DateTimeOffset CreatedDateOffline { get; set; }
        public bool IsDeleted { get; set; }

        public BaseModelTable(int userID)
        {
            CreatedBy = userID;
        }
    }
}
