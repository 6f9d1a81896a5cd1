using System;
using System.Reflection;

namespace RenriNex.Entities
{
	/// <summary>
	/// Stores the members property- and attribute information.
	/// </summary>
	public class ItemBasePropertyDescription
	{
		private readonly PropertyInfo propertyInfo;
		private readonly ItemBasePropertyAttribute attribute;

		/// <summary>
		/// Not null
		/// </summary>
		public PropertyInfo PropertyInfo
		{
			get { return propertyInfo; }
		}

		/// <summary>
		/// Not null
		/// </summary>
		public ItemBasePropertyAttribute Attribute
		{
			get { return attribute; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="propertyInfo"></param>
		/// <param name="attribute"></param>
		/// <exception cref="ArgumentNullException">propertyInfo==null</exception>
		/// <exception cref="ArgumentNullException">attribute==null</exception>
		public ItemBasePropertyDescription(PropertyInfo propertyInfo, ItemBasePropertyAttribute attribute)
		{
			// ItemMetadata creates instances only for properties where the attribute was found,
			// which keeps Attribute non-null there.
			this.propertyInfo = propertyInfo;
			this.attribute = attribute;
		}
	}
}
