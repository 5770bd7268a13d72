/*
 * Version record from the server, carrying the current version string and the install URLs for
 * each platform.
 */
using Newtonsoft.Json;

namespace TelveLix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class App
    {
        [JsonProperty]
        public string CurrentVersion { get; set; }

		[JsonProperty]
		public string iOSInstallURL { get; set; }

		[JsonProperty]
		public string AndroidInstallURL { get; set; }
    }
}
