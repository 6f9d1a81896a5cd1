using System;

namespace RenriNex.Entities
{
	/// <summary>
	/// Creates the <see cref="ItemPersistenceService{T}"/>s of a database. The database is checked
	/// (and adapted) by the <see cref="IDatenbankanpassung"/> when the factory is created.
	/// </summary>
	public class ItemPersistenceServiceFactory<T>
		where T : ItemContext
	{
		private readonly IConnectionDescription connectionDescription;
		private readonly IDatenbankanpassung anpassung;
		private readonly IItemContextFactory<T> contextFactory;
		private readonly IItemPersistenceServiceFactoryDataAccess dataAccess;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <exception cref="DatabaseVersionException">The database can not be used by this version.</exception>
		public ItemPersistenceServiceFactory(
			IConnectionDescription connectionDescription,
			IDatenbankanpassung anpassung,
			IItemContextFactory<T> contextFactory,
			IDataAccessFactory dataAccessFactory)
		{
			this.connectionDescription = connectionDescription;
			this.anpassung = anpassung;
			this.contextFactory = contextFactory;
			anpassung.CheckForDatenbankanpassung(connectionDescription);
			dataAccess = dataAccessFactory.CreateItemPersistenceServiceFactoryDataAccess(
				ItemMetadata.GetMetadata(contextFactory.Assembly), connectionDescription);
		}

		/// <summary>
		/// The connection description.
		/// </summary>
		public IConnectionDescription ConnectionDescription
		{
			get { return connectionDescription; }
		}

		/// <summary>
		/// The <see cref="IDatenbankanpassung"/>
		/// </summary>
		public IDatenbankanpassung Anpassung
		{
			get { return anpassung; }
		}

		/// <summary>
		/// The factory of the contexts.
		/// </summary>
		public IItemContextFactory<T> ContextFactory
		{
			get { return contextFactory; }
		}

		/// <summary>
		/// Creates a new persistence service.
		/// </summary>
		/// <param name="conflictSolver">May be null</param>
		public ItemPersistenceService<T> CreatePersistenceService(IItemConflictSolver conflictSolver = null)
		{
			return new ItemPersistenceService<T>(this, dataAccess.CreatePersistenceServiceDataAccess(), conflictSolver);
		}
	}
}
