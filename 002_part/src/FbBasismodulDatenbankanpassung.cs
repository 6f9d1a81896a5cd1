/*
 * Brings a Firebird database up to schema version DatabaseCurrentVersion by running numbered SQL
 * script files one version step at a time. CheckForDatenbankanpassung reads the stored version and
 * rejects it with a DatabaseVersionException if it is below 17 or above the current version.
 * Otherwise it calls ExecuteUpdateStep for each missing step in ascending order. Each step runs in
 * its own serializable transaction, applies UpdateFromNToNpus1 and raises the stored version by
 * one, and its script is read from the SQL directory of FileSystemService.
 */
using RenriNex.Entities;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.IO;

namespace RenriNex.ValreRix.Basismodul
{
    public class FbBasismodulDatenbankanpassung : IDatenbankanpassung
    {
        public const int DatabaseCurrentVersion = 54;
        private readonly FileSystemService fileSystemService;

        public FbBasismodulDatenbankanpassung(BackupService backupService = null)
        {
            this.fileSystemService = new FileSystemService();
        }

        int IDatenbankanpassung.DatabaseCurrentVersion => DatabaseCurrentVersion;

        public void CheckForDatenbankanpassung(IConnectionDescription connectionDescription)
        {
            var connectionString = connectionDescription.ConnectionString;
            int version = 0;
            // The version is read in a separate transaction before any update, and this value sets
            // the start of the update loop.
            connectionDescription.ExecuteInTransaction(connectionString, transaction => { version = connectionDescription.GetVersion(transaction); });

            if (version < DatabaseCurrentVersion)
            {
                // A stored version of 17 runs steps 17 to 53, which is 37 scripts, while version
                // 16 or lower throws before anything is changed.
                if (version < 17)
                    throw new DatabaseVersionException(
                        "Bitte installieren Sie die letzte Version von ValreRix (Desktop), um die Datenbank für ValreRix Online vorzubereiten."
                        );

                // Versions-Update durchführen
                for (int i = version; i < DatabaseCurrentVersion; i++)
                    ExecuteUpdateStep(connectionDescription, i);
            }

            // This uses the version read at the start, so it only triggers for a database that was
            // already newer than DatabaseCurrentVersion.
            if (version > DatabaseCurrentVersion)
            {
                throw new DatabaseVersionException(); /* die geöffnete Datenbank ist von einer neueren Softwareversion und kann durch diese nicht unterstützt werden */
            }
        }

        private void ExecuteUpdateStep(IConnectionDescription connectionDescription, int fromVersion)
        {
            connectionDescription.ExecuteInTransaction(connectionDescription.ConnectionString, transaction =>
            {
                // The stored version is read again inside the serializable transaction, and the
                // step is skipped if it no longer equals fromVersion, so a script is not applied
                // twice.
                if (connectionDescription.GetVersion(transaction) == fromVersion)
                {
                    UpdateFromNToNpus1(transaction, fromVersion);

                    connectionDescription.SetVersion(transaction, fromVersion + 1);
                }
            }, System.Data.IsolationLevel.Serializable);
            // Connection pools are cleared after each step, so later connections are opened new
            // and do not come from the pool created before the schema change.
            FbConnection.ClearAllPools();
        }

        private void ExecuteCommands(string[] sqlCommands, DbTransaction transaction)
        {
            foreach (var sql in sqlCommands)
            {
                // Each line of the script file is run as one command, and blank lines are skipped.
                if (!string.IsNullOrWhiteSpace(sql))
                {
                    var cmd = new FbCommand(sql, (FbConnection)transaction.Connection, (FbTransaction)transaction);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void UpdateFromNToNpus1(System.Data.Common.DbTransaction transaction, int n)
        {
            // Versions are zero-padded to two digits: for n = 9 the script read is
            // update-sql-09to10.sql, and for n = 53 it is update-sql-53to54.sql.
            var fromAsString = n.ToString("D2");
            var toAsString = (n + 1).ToString("D2");
            var sqlCommands = File.ReadAllLines(Path.Combine(fileSystemService.SqlDirectory, $"update-sql-{fromAsString}to{toAsString}.sql"));
            ExecuteCommands(sqlCommands, transaction);
        }
    }
}
