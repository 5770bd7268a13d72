/*
 * Holds a single version string read from JSON.
 */
using System;
using Newtonsoft.Json;

namespace TelveLix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WSVersion
    {
        [JsonProperty]
        public String version { get; set; }
    }
}
