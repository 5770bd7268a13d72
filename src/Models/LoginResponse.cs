/*
 * Login outcome from the login service: a validity flag and a message.
 */
using System;
using Newtonsoft.Json;

namespace TelveLix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LoginResponse
    {
        [JsonProperty]
        public bool IsValid { get; set; }

		[JsonProperty]
		public String Message { get; set; }
    }
}
