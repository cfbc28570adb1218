/*
 * Links a media URL to a product, with a typed view of the media type ID that JSON serialization
 * skips. The cast accepts any stored ID.
 */
using JalteTo.Mobile.Core.Models.Base;
using static Cyvolin.Enumerations;
using Newtonsoft.Json;

namespace Cyvolin.Models
{
    public class ProductMedia : BaseModel
    {
        public int ProductID { get; set; }
        public string MediaURL { get; set; }
        public int SystemMediaTypeID { get; set; }
        [JsonIgnore]
        public SystemMediaType SystemMediaType { get { return (SystemMediaType)SystemMediaTypeID; } }
        public bool IsDefault { get; set; }

    }
}
