/*
 * Hands out one NhPersistenceServiceFactoryDataAccess per connection string. The cache is a static
 * dictionary, so all factory instances in the process share it and the NHibernate session factory
 * is built once per database.
 */
using System.Collections.Generic;

namespace RenriNex.Entities
{
	public class NhDataAccessFactory : IDataAccessFactory
	{
		private static readonly Dictionary<string, NhPersistenceServiceFactoryDataAccess> dataAccesses = new Dictionary<string, NhPersistenceServiceFactoryDataAccess>();

		public IItemPersistenceServiceFactoryDataAccess CreateItemPersistenceServiceFactoryDataAccess(ItemMetadata metadata, IConnectionDescription connectionDescription)
		{
			// Only the first call for a connection string uses its metadata; later calls with the
			// same string get the cached object even if their metadata differs.
			if(!dataAccesses.ContainsKey(connectionDescription.ConnectionString))
			{
				dataAccesses.Add(connectionDescription.ConnectionString, new NhPersistenceServiceFactoryDataAccess(metadata, connectionDescription));
			}
			return dataAccesses[connectionDescription.ConnectionString];
		}
	}
}
