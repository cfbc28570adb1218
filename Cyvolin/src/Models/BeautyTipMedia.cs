/*
 * Describes one media item of a tip step. Only the numeric SystemMediaTypeID and the text fields
 * are serialized; the enum view and the IsImage and IsURL checks are computed from it and skipped
 * by Json.NET.
 */
using JalteTo.Mobile.Core.Models.Base;
using Newtonsoft.Json;

namespace Cyvolin.Models
{
    public class BeautyTipMedia : BaseModel
    {
        public string MediaURL { get; set; }
        public int SystemMediaTypeID { get; set; }
        
        public string Media_Description { get; set; }
       
        [JsonIgnore]
        public Enumerations.SystemMediaType SystemMediaType { get { return (Enumerations.SystemMediaType)SystemMediaTypeID; } }
        [JsonIgnore]
        public bool IsImage { get { return SystemMediaType == Enumerations.SystemMediaType.Image; } }
        [JsonIgnore]
        public bool IsURL { get { return SystemMediaType == Enumerations.SystemMediaType.URL; } }
    }
}
