namespace RenriNex.Entities
{
	/// <summary>
	/// Marks an item type that can be created by <see cref="ItemContext.Create{T}"/>.
	/// </summary>
	public interface IStandardConstructable
	{
	}
}
