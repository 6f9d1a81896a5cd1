using System.Linq;

namespace RenriNex.Entities
{
    public interface IItemContextTransactionQueryableDataAccess : IQueryable
    {
    }

    public interface IItemContextTransactionQueryableDataAccess<T> : IQueryable<T>, IItemContextTransactionQueryableDataAccess
    {
    }
}
