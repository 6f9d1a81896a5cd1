/*
 * Represents one transaction over item storage. Through it a caller fetches items by type and
 * integer id, builds queryables, runs scalar SQL, flushes, and finishes with Commit or Rollback.
 */
using System;

namespace RenriNex.Entities
{
    public interface IItemContextTransactionDataAccess
    {
        bool IsActive { get; }
        bool IsCorrectVersion();
        IItemContextTransactionQueryableDataAccess CreateQueryable(Type type);
        IItemContextTransactionQueryableDataAccess<T> CreateQueryable<T>() where T : class;
        T Get<T>( int id );
        object Get( Type type, int id );
        void Flush();
        void Commit();
        void Rollback();
        object ExecuteScalar(string sql);
    }
}
