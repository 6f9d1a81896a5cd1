namespace RenriNex.Entities
{
    /// <summary>
    /// A collection that creates and adds a new element itself.
    /// </summary>
    public interface IAddNewSupportingCollection
    {
        object AddNew();
    }
}
