/*
 * Builds the NHibernate session factory for one database from the item metadata and connection
 * description. The constructor configures the transaction factory, quoted naming, connection
 * string and Firebird dialect. It then adds the compiled mappings, sets the post-load listener and
 * builds the factory. CreatePersistenceServiceDataAccess hands this object to services that open
 * sessions from it.
 */
using Configuration = NHibernate.Cfg.Configuration;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Driver;
using NHibernate.Linq;
using NHibernate.Mapping.ByCode;

namespace RenriNex.Entities
{
	public class NhPersistenceServiceFactoryDataAccess : IItemPersistenceServiceFactoryDataAccess
	{
		private readonly ItemMetadata metadata;
		private readonly IConnectionDescription connectionDescription;
		private readonly NHibernate.ISessionFactory sessionFactory;

		public IConnectionDescription ConnectionDescription
		{
			get
			{
				return connectionDescription;
			}
		}

		public ISessionFactory SessionFactory
		{
			get { return sessionFactory; }
		}

		public NhPersistenceServiceFactoryDataAccess(ItemMetadata metadata, IConnectionDescription connectionDescription)
		{
			this.metadata = metadata;
			this.connectionDescription = connectionDescription;
			
			Configuration cfg = null;
			
			var mapping = new EntitiesModelMapper(metadata);

			cfg = new Configuration()
				.SetProperty("transaction.factory_class", "RenriNex.Entities.TransactionFactory,RenriNex.ValreRix")
				.SetNamingStrategy(new FirebirdNamingStrategy())
				.DataBaseIntegration(db =>
				{
					db.ConnectionString = connectionDescription.ConnectionString;
					db.Dialect<CustomFirebirdDialect>();
				});
			// Managed types are compiled into a "Model" mapping, and ExtensionSchema into a
			// separate "Intern" mapping.
			var mappings = mapping.CompileMappingFor(metadata.ManagedTypes);
			cfg.AddDeserializedMapping(mappings, "Model");
			var extensionMappings = mapping.CompileMappingFor(new[] { typeof(ExtensionSchema) });
			cfg.AddDeserializedMapping(extensionMappings, "Intern");
			// Assigning the array replaces the configured post-load listeners.
			// EntitiesPostLoadEventListener derives from the default listener and calls its base,
			// so default handling still runs.
			cfg.EventListeners.PostLoadEventListeners = new NHibernate.Event.IPostLoadEventListener[] { new EntitiesPostLoadEventListener() };
			
			// Built once per instance, and NhDataAccessFactory caches instances per connection
			// string.
			sessionFactory = cfg.BuildSessionFactory();
		}
		
		public IItemPersistenceServiceDataAccess CreatePersistenceServiceDataAccess()
		{
			return new NhPersistenceServiceDataAccess(this);
		}
	}
}
