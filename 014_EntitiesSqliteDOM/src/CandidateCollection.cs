namespace RenriNex.Entities
{
	/// <summary>
	/// The candidates (possible values) of the members of an item.
	/// </summary>
	public class CandidateCollection
	{
		private readonly ItemBase item;

		public CandidateCollection(ItemBase item)
		{
			this.item = item;
		}

		public object[] this[string name]
		{
			get { return item.GetCandidates(name); }
		}
	}
}
