/*
 * Declares how item contexts of type T are created for an owner and a persistence service, and
 * which assembly they belong to.
 */
using System;
using System.Reflection;

namespace RenriNex.Entities
{
    public interface IItemContextFactory<T> where T : ItemContext
    {
        T CreateItemContext( DisposableObject owner, ItemPersistenceService<T> persistenceService );
        Assembly Assembly { get; }
    }
}
