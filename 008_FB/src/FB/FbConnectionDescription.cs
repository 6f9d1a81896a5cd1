/*
 * Builds and maintains a Firebird database for IConnectionDescription. Concrete subclasses supply
 * the connection string, backup, restore, existence check and connection test, while this base
 * class runs work in transactions and reads or writes the "Version" table. CreateDatabase turns a
 * DataSet schema into DDL in three passes on one connection: first the version table and its row,
 * then each table with its generators, then a foreign key for each relation. The explicit
 * interface members cast generic ADO.NET objects to the Firebird types, so callers must pass
 * Firebird connections and transactions.
 */
using System;
using System.Data;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;

namespace RenriNex.Entities.DataAccess.Firebird
{
    public abstract class FbConnectionDescription : IConnectionDescription
    {
        public abstract string ConnectionString
        { get; }
        public abstract void Backup(string file);
        public abstract void Restore(string file);
        public abstract void CreateDatabaseIfNotExists(DataSet dataSet, int databaseCurrentVersion);
        public abstract void TestConnection();

        /// <summary>
        /// Owns its connection: the using block disposes it after the overload below has committed
        /// or rolled back and closed it.
        /// </summary>
        public void ExecuteInTransaction(string connectionString, Action<DbTransaction> transacted, IsolationLevel? isolationLevel = null)
        {
            using (FbConnection conn = new FbConnection(connectionString))
                ExecuteInTransaction(conn, transacted, isolationLevel);
        }


        /// <summary>
        /// Opens the given connection and closes it on every exit path, but does not dispose it;
        /// disposal stays with the caller.
        /// </summary>
        public void ExecuteInTransaction(FbConnection connection, Action<DbTransaction> transacted, IsolationLevel? isolationLevel = null)
        {
            connection.Open();

            // A null isolation level leaves the choice to the provider's parameterless
            // BeginTransaction.
            FbTransaction transaction = isolationLevel == null ? connection.BeginTransaction() : connection.BeginTransaction(isolationLevel.Value);
            // Any exception from the callback or from Commit rolls back and is rethrown unchanged,
            // so the callback never commits or rolls back itself.
            try
            {
                transacted(transaction);
                transaction.Commit();
            }
            catch (Exception)
            {
                transaction.Rollback();
                throw;
            }
            finally
            {
                connection.Close();
            }
        }


        public DbConnection CreateConnection(string connectionString)
        {
            return new FbConnection(connectionString);
        }


        /// <summary>
        /// The command has no connection or transaction attached; the caller must set them before
        /// executing it.
        /// </summary>
        public IDbCommand GetVersionCommand()
        {
            return new FbCommand("SELECT \"Version\" FROM \"Version\";");
        }


        public int GetVersion(FbTransaction transaction)
        {
            // Unboxing the scalar to int throws if the table has no row and the result is null;
            // CreateDatabase inserts exactly one row.
            return (int)new FbCommand("SELECT \"Version\" FROM \"Version\";", transaction.Connection, transaction).ExecuteScalar();
        }


        public void SetVersion(FbTransaction transaction, int version)
        {
            // The UPDATE has no WHERE clause, so it changes every row of the Version table.
            new FbCommand($"UPDATE \"Version\" SET \"Version\" = {version} ;", transaction.Connection, transaction).ExecuteNonQuery();
        }


        public void CreateDatabase(string connectionString, DataSet ds, int databaseCurrentVersion)
        {
            // overwrite: true replaces any database already at that location, so callers decide
            // beforehand whether creation is wanted.
            FbConnection.CreateDatabase(connectionString, overwrite: true);

            using (FbConnection conn = new FbConnection(connectionString))
            {
                conn.Open();

                // GetVersion and SetVersion later read and update this row, which holds
                // databaseCurrentVersion and a fresh GUID text.
                new FbCommand($"CREATE TABLE \"Version\" ( \"Version\" INTEGER, \"ContentGuid\" VARCHAR(50));", conn).ExecuteNonQuery();
                new FbCommand($"INSERT INTO \"Version\" ( \"Version\", \"ContentGuid\" ) VALUES ( {databaseCurrentVersion}, '{Guid.NewGuid()}' );", conn).ExecuteNonQuery();

                foreach (DataTable table in ds.Tables)
                {
                    // Identifiers are double-quoted, so table and column names keep their exact
                    // case and must be quoted in later SQL.
                    string sql = "CREATE TABLE \"" + table.TableName + "\" ( ";
                    string generators = "";

                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        var col = table.Columns[i];
                        sql += "\"" + col.ColumnName + "\"";

                        sql += " " + GetFbDataType(col);

                        if (!col.AllowDBNull)
                            sql += " NOT NULL";

                        if (col.AutoIncrement)
                        {
                            // The column name is the suffix here, and GenerateName shortens only
                            // the table name to fit.
                            string genName = GenerateName("gen_", table.TableName, col.ColumnName);
                            generators = $"CREATE GENERATOR {genName};\n";
                            generators += $"SET GENERATOR {genName} TO 0;\n";
                        }

                        // Each column found in the table's PrimaryKey array gets an inline PRIMARY
                        // KEY clause.
                        foreach (var pk in table.PrimaryKey)
                        {
                            if (pk.ColumnName == col.ColumnName)
                            {
                                sql += " PRIMARY KEY";
                            }
                        }

                        // With three columns, commas follow columns 0 and 1 but not 2.
                        sql += (i < table.Columns.Count - 1) ? ", " : "";
                    }

                    sql += " );";
                    new FbCommand(sql, conn).ExecuteNonQuery();

                    // Generator statements run after the table exists; splitting on the newline
                    // leaves an empty final piece, which the length check skips.
                    if (generators.Length > 0)
                    {
                        foreach (string generator in generators.Split('\n'))
                        {
                            if (generator.Length > 0)
                            {
                                using (FbCommand comm = new FbCommand(generator, conn))
                                    comm.ExecuteNonQuery();
                            }
                        }
                    }
                }

                // Foreign keys are added only after every table exists, so the order of ds.Tables
                // does not matter. Only the first child and parent column of each relation is
                // used.
                foreach (DataRelation relation in ds.Relations)
                {
                    string sql = $"ALTER TABLE \"{relation.ChildTable.TableName}\" ADD CONSTRAINT {GenerateName("", relation.RelationName, "")} ";
                    sql += $"FOREIGN KEY (\"{relation.ChildColumns[0]}\") REFERENCES \"{relation.ParentTable.TableName}\"(\"{relation.ParentColumns[0].ColumnName}\") ";

                    // Rule.None leaves the clause out, so GetRule only ever receives Cascade,
                    // SetDefault or SetNull from here.
                    if (relation.ChildKeyConstraint.UpdateRule != Rule.None)
                        sql += $"ON UPDATE {GetRule(relation.ChildKeyConstraint.UpdateRule)} ";

                    if (relation.ChildKeyConstraint.DeleteRule != Rule.None)
                        sql += $"ON DELETE {GetRule(relation.ChildKeyConstraint.DeleteRule)} ";

                    sql += $"USING DESC INDEX " + GenerateName("ix_", relation.RelationName, "");
                    sql += ";";
                    using (FbCommand comm = new FbCommand(sql, conn))
                        comm.ExecuteNonQuery();
                }

                conn.Close();
            }
        }


        /// <summary>
        /// Keeps the name at or under 31 characters by cutting only the middle part, after
        /// replacing ü with ue. Example: prefix gen_ (4), suffix Id (2), middle
        /// CustomerOrderPositionsHistory (29). 31 - 6 = 25 &lt; 29, so the middle becomes
        /// CustomerOrderPositionsHis and the name gen_CustomerOrderPositionsHisId is exactly 31
        /// long.
        /// </summary>
        private string GenerateName(string prefix, string middle, string suffix)
        {
            middle = middle.Replace("ü", "ue");
            return $"{prefix}{(31 - (suffix.Length + prefix.Length) < middle.Length ? middle.Substring(0, 31 - (suffix.Length + prefix.Length)) : middle)}{suffix}";
        }


        private string GetRule(Rule rule)
        {
            if (rule == Rule.Cascade)
            {
                return "CASCADE";
            }
            else if (rule == Rule.SetDefault)
            {
                return "SET DEFAULT";
            }
            else if (rule == Rule.SetNull)
            {
                return "SET NULL";
            }
            else
                return "";
        }


        /// <summary>
        /// Matches the exact CLR type. Strings with a positive MaxLength become UTF8 VARCHARs, and
        /// the default unlimited length (-1) becomes a text BLOB. Booleans are stored as SMALLINT.
        /// Any other type throws, which aborts CreateDatabase after the file and earlier tables
        /// already exist.
        /// </summary>
        private string GetFbDataType(DataColumn column)
        {
            if (column.DataType == typeof(int))
                return "INTEGER";
            else if (column.DataType == typeof(string))
            {
                if (column.MaxLength > 0)
                    return "VARCHAR(" + column.MaxLength.ToString() + ") CHARACTER SET UTF8";
                else
                    return "BLOB SUB_TYPE TEXT";
            }
            else if (column.DataType == typeof(decimal))
                return "DECIMAL(18,9)";
            else if (column.DataType == typeof(DateTime))
                return "TIMESTAMP";
            else if (column.DataType == typeof(bool))
                return "SMALLINT";
            else if (column.DataType == typeof(double))
                return "DOUBLE PRECISION";
            else if (column.DataType == typeof(char))
                return "CHAR";
            else if (column.DataType == typeof(Guid))
                return "CHAR(38)";
            else if (column.DataType == typeof(byte[]))
                return "BLOB SUB_TYPE 0";

            throw new ArgumentException("DataType not known or unhandled!");
        }

        /// <summary>
        /// Passing another provider's connection or transaction to these members throws
        /// InvalidCastException at the cast.
        /// </summary>
        void IConnectionDescription.ExecuteInTransaction(DbConnection connection, Action<DbTransaction> transacted, IsolationLevel? isolationLevel) => ExecuteInTransaction((FbConnection)connection, transacted, isolationLevel);

        int IConnectionDescription.GetVersion(DbTransaction transaction) => GetVersion((FbTransaction)transaction);

        void IConnectionDescription.SetVersion(DbTransaction transaction, int version) => SetVersion((FbTransaction)transaction, version);

        /// <summary>
        /// Like GetVersionCommand, the command is created without a connection.
        /// </summary>
        public IDbCommand CreateCommand(string sql) => new FbCommand(sql);

    }
}
