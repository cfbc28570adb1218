/*
 * One line of a user's points history: the points, a description, the related document IDs and the
 * point type. DisplayCreatedDate converts CreatedDate to device local time in 24-hour form, for
 * example "07 Jun 2024 14:05".
 */
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;
using System;

namespace Cyvolin.Models
{
    public class UserPointMovement : BaseModel
    {
        public DateTime TransactionDate { get; set; }
        public DateTimeOffset CreatedDate { get; set; }

        public decimal Points { get; set; }
        public string Description { get; set; }
        public int DocumentID { get; set; }
        public int DocumentDetailID { get; set; }

        public short SystemPointTypeID { get; set; }
        public string SystemPointType_Description { get; set; }


        [JsonIgnore]
        public string DisplayCreatedDate
        {
            get
            {
                return CreatedDate.ToLocalTime().ToString("dd MMM yyyy HH:mm");
            }
        }
    }
}
