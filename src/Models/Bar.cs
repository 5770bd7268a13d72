/*
 * Json.NET model of one bar as the distributor service returns it. It holds address parts, contact
 * data, flags, coordinates, the bar's product list and preformatted display strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelveLix.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Bar
	{
		[JsonProperty]
		public string ID { get; set; }

		[JsonProperty]
		public string Name { get; set; }

		[JsonProperty]
		public string Address { get; set; }

		[JsonProperty]
		public string City { get; set; }

		[JsonProperty]
		public string State { get; set; }

		[JsonProperty]
		public string Zip { get; set; }

		[JsonProperty]
		public string PhoneNumber { get; set; }

		/// <summary>
		/// Typed object, so any JSON value for Email deserializes without a type error.
		/// </summary>
		[JsonProperty]
		public object Email { get; set; }

		[JsonProperty]
		public bool IsBlackhawks { get; set; }

		[JsonProperty]
		public bool IsTenzing { get; set; }

		[JsonProperty]
		public bool NewBlackhawkCust { get; set; }

		/// <summary>
		/// Latitude and longitude arrive as strings, unlike the doubles the services post.
		/// </summary>
		[JsonProperty]
		public string Latitude { get; set; }

		[JsonProperty]
		public string Longitude { get; set; }

		[JsonProperty]
		public List<Product> Products { get; set; }

		[JsonProperty]
		public string AddressViewOneLine { get; set; }

		[JsonProperty]
		public string AddressViewTwoLines { get; set; }

		[JsonProperty]
		public string PhoneView { get; set; }
    }
}
