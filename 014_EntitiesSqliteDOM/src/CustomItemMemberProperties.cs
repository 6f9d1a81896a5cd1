using System.Collections.Generic;

namespace RenriNex.Entities
{
	/// <summary>
	/// A custom member property collection of attached property values with a string index.
	/// </summary>
	public class CustomItemMemberProperties
	{
		private readonly Dictionary<string, object> dict = new Dictionary<string, object>();

		/// <summary>
		/// Returns the value of the property with the specified property name.
		/// </summary>
		/// <param name="name">Not null</param>
		/// <returns></returns>
		public object this[string name]
		{
			get
			{
				// An unknown name yields null, so a missing property and one stored as null read
				// the same.
				if (dict.ContainsKey(name))
				{
					return dict[name];
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (dict.ContainsKey(name))
				{
					dict[name] = value;
				}
				else
				{
					dict.Add(name, value);
				}
			}
		}

		/// <summary>
		/// Creates a dictionary of all values.
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, object> ToDictionary()
		{
			// Hands out the live dictionary, not a copy; changes made through it affect this
			// collection.
			return dict;
		}
	}
}
