/*
 * Creates the data-access object that backs one item persistence service.
 */
namespace RenriNex.Entities
{
    public interface IItemPersistenceServiceFactoryDataAccess
    {
        IItemPersistenceServiceDataAccess CreatePersistenceServiceDataAccess();
    }
}
