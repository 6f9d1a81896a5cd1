/*
 * Lets a to-many member set the back reference on an item added to its owner.
 */
namespace RenriNex.Entities
{
    public interface IToManyMemberDescription
    {
        void SyncOtherEnd( ItemBase owner, ItemBase item );
    }
}
