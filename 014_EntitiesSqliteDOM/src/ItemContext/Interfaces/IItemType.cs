/*
 * Describes an item type by its CLR type, with lookup of a member by name, indexed lists of all
 * and visible members, and member descriptions.
 */
using System;

namespace RenriNex.Entities
{
    public interface IItemType
    {
        Type Type { get; }
        ItemTypeReference GetReference();
        IItemMember FindMember(string name);
        IIndexedEnumerable<string, IItemMember> Members { get; }
        IIndexedEnumerable<string, IItemMember> VisibleMembers { get; }
        IIndexedEnumerable<string, MemberDescription> MemberDescriptions { get; }
    }
}
