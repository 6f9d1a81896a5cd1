namespace RenriNex.Entities
{
	/// <summary>
	/// A reference indicating a certain ItemType.
	/// </summary>
	public class ItemTypeReference
	{
		private readonly string typeName;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="typeName">Not null</param>
		public ItemTypeReference(string typeName)
		{
			// Only the simple name is kept; ItemMetadata.GetType resolves it by comparing it with
			// Type.Name of the managed types.
			this.typeName = typeName;
		}

		/// <summary>
		/// Not null
		/// </summary>
		public string TypeName
		{
			get { return typeName; }
		}

		/// <summary>
		/// Translates this object into its string representation.
		/// Same as <see cref="TypeName" />.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return typeName;
		}
	}
}
