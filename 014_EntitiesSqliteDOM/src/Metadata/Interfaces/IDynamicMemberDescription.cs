/*
 * Describes members added at run time by display name, and initializes an item for them.
 */
namespace RenriNex.Entities
{
    public interface IDynamicMemberDescription
    {
        IIndexedEnumerable<string, IItemMember> DynamicMembers { get; }
        void InitItem(ItemBase item);
        void AddDynamicMember(string displayName);
    }
}
