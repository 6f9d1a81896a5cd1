namespace RenriNex.Entities
{
	/// <summary>
	/// A reference indicating a certain <see cref="ItemBase"/>.
	/// </summary>
	public class ItemReference
	{
		private readonly int id;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="s">Not null</param>
		public ItemReference(string s)
		{
			// int.Parse uses the current culture and throws FormatException or OverflowException
			// for text that is not a 32-bit integer.
			id = int.Parse(s);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="id">The id of the item.</param>
		public ItemReference(int id)
		{
			this.id = id;
		}

		/// <summary>
		/// The id of the item.
		/// </summary>
		public int Id
		{
			get { return id; }
		}

		/// <summary>
		/// Translates this object into its string representation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return id.ToString();
		}
	}
}
