/*
 * A recipe media item whose type ID is cast to SystemMediaType. IsImage and IsURL test that value
 * so a view can choose how to show the media, and JSON serialization skips all three.
 */
using JalteTo.Mobile.Core.Models.Base;
using static Cyvolin.Enumerations;
using Newtonsoft.Json;

namespace Cyvolin.Models
{
    public class RecipeMedia : BaseModel
    {
        public string MediaURL { get; set; }
        public int SystemMediaTypeID { get; set; }
        public string Media_Description { get; set; }

        [JsonIgnore]
        public SystemMediaType SystemMediaType { get { return (SystemMediaType)SystemMediaTypeID; } }

        [JsonIgnore]
        public bool IsImage { get { return this.SystemMediaType == SystemMediaType.Image; } }

        [JsonIgnore]
        public bool IsURL { get { return this.SystemMediaType == SystemMediaType.URL; } }
    }
}
