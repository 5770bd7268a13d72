/*
 * Pairs a Bar with its distance from the searched position, as a number and as display text.
 * SearchResponse carries lists of these.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using TelveLix.Services;

namespace TelveLix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BarDistance
    {
        [JsonProperty]
        public Bar Bar { get; set; }

        [JsonProperty]
        public double Distance { get; set; }

        [JsonProperty]
        public String DistanceView { get; set; }
    }
}
