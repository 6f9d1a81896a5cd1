using System;

namespace RenriNex.Entities
{
	/// <summary>
	/// Creates the <see cref="ItemContext"/>s of a database.
	/// </summary>
	public class ItemPersistenceService<T>
		where T : ItemContext
	{
		private readonly ItemPersistenceServiceFactory<T> factory;
		private readonly IItemPersistenceServiceDataAccess dataAccess;
		private readonly IItemConflictSolver conflictSolver;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="factory">Not null</param>
		/// <param name="dataAccess">Not null</param>
		/// <param name="conflictSolver">May be null</param>
		public ItemPersistenceService(ItemPersistenceServiceFactory<T> factory, IItemPersistenceServiceDataAccess dataAccess, IItemConflictSolver conflictSolver)
		{
			this.factory = factory;
			this.dataAccess = dataAccess;
			this.conflictSolver = conflictSolver;
		}

		/// <summary>
		/// The factory, that created this service.
		/// </summary>
		public ItemPersistenceServiceFactory<T> Factory
		{
			get { return factory; }
		}

		/// <summary>
		/// The data access of this service.
		/// </summary>
		public IItemPersistenceServiceDataAccess DataAccess
		{
			get { return dataAccess; }
		}

		/// <summary>
		/// May be null
		/// </summary>
		public IItemConflictSolver ConflictSolver
		{
			get { return conflictSolver; }
		}

		/// <summary>
		/// Creates a new context.
		/// </summary>
		/// <param name="owner">May be null</param>
		public T CreateContext(DisposableObject owner = null)
		{
			return factory.ContextFactory.CreateItemContext(owner, this);
		}
	}
}
