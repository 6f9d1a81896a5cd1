using System;

namespace RenriNex.Entities
{
	/// <summary>
	/// A type raleted to this attribute can be element of the <see cref="ItemBase.Container" />.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ItemBaseClassAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a property as one that raleted values can be element of the <see cref="ItemBase.Container" />.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ItemBasePropertyAttribute : Attribute
	{
		/// <summary>
		/// The type of the items in a many to one relation.
		/// </summary>
		public Type ManyToOneType { get; set; }
	}
}
