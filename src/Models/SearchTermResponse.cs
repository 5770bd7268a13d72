/*
 * Bar record returned by the free-text search, with the same fields as Bar. Here Email is a
 * string, where Bar accepts any JSON value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelveLix.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class SearchTermResponse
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

		[JsonProperty]
		public string Email { get; set; }

		[JsonProperty]
		public bool IsBlackhawks { get; set; }

		[JsonProperty]
		public bool IsTenzing { get; set; }

		[JsonProperty]
		public bool NewBlackhawkCust { get; set; }

		/// <summary>
		/// Coordinates come back as strings, as in Bar.
		/// </summary>
		[JsonProperty]
		public string Latitude { get; set; }

		[JsonProperty]
		public string Longitude { get; set; }

		/// <summary>
		/// Products reuse the shared Product model, including its Category list.
		/// </summary>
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
