/*
 * Describes a gift item with a decimal points value, view counts and a media list. Each
 * GiftItemMedia names its gift through GiftItemID.
 */
using JalteTo.Mobile.Core.Models.Base;
using static Cyvolin.Enumerations;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Cyvolin.Models
{
    public class GiftItem : BaseModel
    {
        public int GiftItemID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageURL { get; set; }
        public int TotalViews { get; set; }
        public int UniqueViews { get; set; }
               
        /// <summary>
        /// Stored as decimal, so fractional point values keep their exact value.
        /// </summary>
        public decimal Points { get; set; }
        public List<GiftItemMedia> GiftItemMedias { get; set; }

        public GiftItem()
        {
        }
    }
    public class GiftItemMedia
    {
        public int GiftItemMediaID { get; set; }
        public int GiftItemID { get; set; }
        public bool IsDefault { get; set; }
        public string MediaURL { get; set; }
        /// <summary>
        /// Nullable here, and unlike the other media models there is no enum helper for it.
        /// </summary>
        public int? SystemMediaTypeID { get; set; }
    }
}
