/*
 * Carries a device's push registration, with JSON names mapped to camelCase keys by the
 * attributes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Cyvolin.Models
{
    public class DeviceInstallation
    {
        [JsonProperty("installationId")]
        public string InstallationId { get; set; }
        [JsonProperty("platform")]
        public string Platform { get; set; }
        [JsonProperty("pushChannel")]
        public string PushChannel { get; set; }
        /// <summary>
        /// Starts as an empty list, so tags can be added without a null check.
        /// </summary>
        [JsonProperty("tags")]
        public List<string> Tags { get; set; } = new List<string>();
    }
}
