/*
 * Holds a connection description and creates the data access for each item context.
 */
namespace RenriNex.Entities
{
    public interface IItemPersistenceServiceDataAccess
    {
        IConnectionDescription ConnectionDescription { get; }
        IItemContextDataAccess CreateItemContextDataAccess( ItemContext context );
    }
}
