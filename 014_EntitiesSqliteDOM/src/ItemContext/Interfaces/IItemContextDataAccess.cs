/*
 * Defines the storage-facing side of an item context. It covers caching and proxy handling of
 * items, dirty and loaded-state tracking, and adding and removing items. It also opens
 * transactions at a chosen isolation level, and Close ends its use.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RenriNex.Entities
{
    public interface IItemContextDataAccess
    {
        event EventHandler<ValueEventArgs> ItemMaterialized;

        bool IsDirty { get; }
        bool IsFetched( ItemBase item );
        ItemBase UnProxy(ItemBase item);
        Type GetProxiedType(ItemBase item);
        void ResetLoadedState();
        void LoadAllIntoOriginal();
        void Reset();
        IItemContextTransactionDataAccess CreateTransaction(IsolationLevel isolationLevel);
        ItemBase Add(ItemBase item);
        void Remove(ItemBase item);
        object AddIntern( object obj );
        void RemoveIntern(object obj);
        IEnumerable<ItemBase> GetCachedItems();
        void Close();
    }
}
