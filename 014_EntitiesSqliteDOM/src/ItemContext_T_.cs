/*
 * Typed context that passes the persistence service's data access, Anpassung factory setting and
 * conflict solver to ItemContext. It hides BeginTransaction and Save with versions typed to T.
 */
using System;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
    public class ItemContext<T> : ItemContext where T : ItemContext
    {
        public ItemContext(DisposableObject owner, ItemPersistenceService<T> persistenceService, Assembly assembly, IExpressionConverter expressionConverter = null)
			: base(owner, persistenceService.DataAccess, persistenceService.Factory.Anpassung, persistenceService.ConflictSolver, assembly, expressionConverter)
		{
		}

		/// <summary>
		/// Isolation defaults to ReadCommitted. The transaction returned is typed to T.
		/// </summary>
		public new ItemContextTransaction<T> BeginTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
		{
			return base.BeginTransaction<T>(isolationLevel);
		}

        /// <summary>
        /// The action receives a transaction typed to T.
        /// </summary>
        public new void Save(Action<ItemContextTransaction<T>> action, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            base.Save<T>(action, isolationLevel);
        }
    }
}
