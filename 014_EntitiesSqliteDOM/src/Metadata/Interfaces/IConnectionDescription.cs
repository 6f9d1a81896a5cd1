/*
 * Wraps one database setup. It creates connections and commands, and runs work in a transaction on
 * either a connection string or an open connection, with an optional isolation level. It reads and
 * writes a schema version number, backs up to and restores from a file, creates the database from
 * a DataSet, and tests connectivity.
 */
using System;
using System.Data;
using System.Data.Common;

namespace RenriNex.Entities
{
    public interface IConnectionDescription
    {
    	string ConnectionString { get; }
        DbConnection CreateConnection(string connectionString);
        void ExecuteInTransaction(string connectionString, Action<DbTransaction> transacted, IsolationLevel? isolationLevel = null);
        void ExecuteInTransaction(DbConnection connection, Action<DbTransaction> transacted, IsolationLevel? isolationLevel = null);
        IDbCommand GetVersionCommand();
        int GetVersion(DbTransaction transaction);
        void SetVersion(DbTransaction transaction, int version);
        void Backup(String file);
        void Restore(String file);
        void CreateDatabaseIfNotExists(DataSet dataSet, int databaseCurrentVersion);
        void TestConnection();
        IDbCommand CreateCommand(string sql);
    }
}
