/*
 * Describes a non-generic collection of items that raises change events, is bound to a context and
 * item type, and reports whether it is dirty.
 */
using System.Collections;
using System.Collections.Specialized;

namespace RenriNex.Entities
{
    public interface IItemCollection : ICollection, INotifyCollectionChanged
    {
        ItemContext Context { get; }
        IItemType Type { get; }
        bool IsDirty { get; }

        void Add( ItemBase item );
        void ResetLoadedState();
    }
}
