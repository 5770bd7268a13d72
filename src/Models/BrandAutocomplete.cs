/*
 * One brand suggestion from the autocomplete endpoint: a numeric ID and a display name.
 */
using System;
using Newtonsoft.Json;

namespace TelveLix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BrandAutocomplete
    {
		[JsonProperty]
		public long ID { get; set; }

		[JsonProperty]
		public String Name { get; set; }
    }
}
