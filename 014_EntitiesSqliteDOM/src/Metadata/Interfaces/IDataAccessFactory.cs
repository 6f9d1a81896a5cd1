/*
 * Builds the factory data access for persistence services from item metadata and a connection
 * description.
 */
namespace RenriNex.Entities
{
    public interface IDataAccessFactory
    {
        IItemPersistenceServiceFactoryDataAccess CreateItemPersistenceServiceFactoryDataAccess(
            ItemMetadata metadata, IConnectionDescription connectionDescription);
    }
}
