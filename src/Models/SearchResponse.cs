/*
 * One page of bar search results with distances, the page number and a flag telling whether more
 * pages exist.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelveLix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchResponse
    {
        [JsonProperty]
		public List<BarDistance> BarDistances { get; set; }

		[JsonProperty]
		public bool NeedLoadMore { get; set; }

		[JsonProperty]
		public int PageNumber { get; set; }
    }
}
