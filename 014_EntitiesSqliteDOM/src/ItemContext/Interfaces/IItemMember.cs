/*
 * Describes one member of an item type for display and editing: its name, caption, CLR type,
 * length limit, visibility, read-only flag, custom properties and property descriptor.
 */
using System;
using System.ComponentModel;

namespace RenriNex.Entities
{
    public interface IItemMember
    {
        string Name { get; }
        string DisplayName { get; }
        Type Type { get; }
        int MaxLength { get; }
        bool IsVisible { get; }
        bool IsBrowsable { get; }
        bool IsReadOnly { get; }
        CustomItemMemberProperties CustomProperties { get; }
        PropertyDescriptor PropertyDescriptor { get; }
    }
}
