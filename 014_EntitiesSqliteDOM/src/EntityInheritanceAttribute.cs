using System;

namespace RenriNex.Entities
{
	/// <summary>
	/// Members of ItemBase types with a base type indicate the Inheritance-relation by this attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class EntityInheritanceAttribute : Attribute
	{
		private readonly string relation;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="relation">Not null</param>
		public EntityInheritanceAttribute(string relation)
		{
			// When present, this name replaces the generated foreign-key name in
			// EntityInheritanceDescription.RelationName.
			this.relation = relation;
		}

		/// <summary>
		/// The name of a relation mapped in the ItemMetadata. Not null
		/// </summary>
		public string Relation
		{
			get { return relation; }
		}
	}
}
