/*
 * Per-database service that gives each ItemContext its own NhItemContextDataAccess, and so its own
 * new session. Each session is opened from the shared session factory of the owning
 * NhPersistenceServiceFactoryDataAccess, which also supplies the connection description.
 */
namespace RenriNex.Entities
{
	public class NhPersistenceServiceDataAccess : IItemPersistenceServiceDataAccess
	{
		private readonly NhPersistenceServiceFactoryDataAccess persistenceServiceFactoryDataAccess;
		private readonly string connectionString;
		private readonly IConnectionDescription connectionDescription;

		public IConnectionDescription ConnectionDescription
		{
			get
			{
				return connectionDescription;
			}
		}

		public NhPersistenceServiceDataAccess(NhPersistenceServiceFactoryDataAccess persistenceServiceFactoryDataAccess)
		{
			this.persistenceServiceFactoryDataAccess = persistenceServiceFactoryDataAccess;
			this.connectionDescription = persistenceServiceFactoryDataAccess.ConnectionDescription;
			this.connectionString = connectionDescription.ConnectionString;
		}

		public IItemContextDataAccess CreateItemContextDataAccess(ItemContext context)
		{
			return new NhItemContextDataAccess(persistenceServiceFactoryDataAccess.SessionFactory, context);
		}
	}
}
