/*
 * Reply of the single-bar lookup: the Bar plus its distance from the posted position, as a number
 * and as text. It has the same shape as BarDistance.
 */
using System;
using Newtonsoft.Json;

namespace TelveLix.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CustomerInfo
	{
		[JsonProperty]
		public Bar Bar { get; set; }

		[JsonProperty]
		public double Distance { get; set; }

		[JsonProperty]
		public String DistanceView { get; set; }
	}
}
