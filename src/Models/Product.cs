/*
 * Json.NET model of a product: ID, name, a numeric Type with its text form, and the categories it
 * belongs to.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace TelveLix.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Product
	{
		[JsonProperty]
		public long ID { get; set; }

		[JsonProperty]
		public String Name { get; set; }

		[JsonProperty]
		public int Type { get; set; }

		[JsonProperty]
		public List<Category> Categories { get; set; }

		[JsonProperty]
        public String TypeString { get; set; }
	}
}
