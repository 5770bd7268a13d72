/*
 * Product category, equal to another when ID and Name both match, and sorted by Name.
 */
using System;
using Newtonsoft.Json;


namespace TelveLix.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Category : IComparable<Category>
	{
		[JsonProperty]
		public long ID { get; set; }

		[JsonProperty]
		public String Name { get; set; }

		/// <summary>
		/// Hashes the ID's text joined to Name, e.g. ID 5 and "Ale" hash "5Ale", so equal
		/// categories share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return (ID.ToString() + Name).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			Category other = obj as Category;

			if (other == null)
				return false;

			return (ID == other.ID && Name == other.Name);
		}

		/// <summary>
		/// Ignores ID: two categories with the same Name compare as 0 even when Equals is false.
		/// </summary>
		public int CompareTo(Category other)
		{
			return String.Compare(this.Name, other.Name);
		}
	}
}
