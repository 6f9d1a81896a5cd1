/*
 * Points the base class at a database file opened through the embedded Firebird library beside the
 * program, in a folder chosen by process bitness. Backup and Restore use the client's service
 * classes on that same connection string. Restore keeps a copy of the current file so that a
 * failed restore can be undone.
 */
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;
using System;
using System.Data;
using System.IO;

namespace RenriNex.Entities.DataAccess.Firebird
{
    public class FbLocalConnectionDescription : FbConnectionDescription
    {
        private readonly string path;
        private readonly string connectionString;

        public FbLocalConnectionDescription(string path)
        {
            this.path = path;
            string embedLib = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                Environment.Is64BitProcess ? "Firebird64" : "Firebird");
            connectionString = $@"ServerType=1;User=SYSDBA;Password=masterkey;Dialect=3;Charset=UTF8;Pooling=true;Database={path};clientlibrary={embedLib}\fbembed.dll";
        }


        public override string ConnectionString
        {
            get { return connectionString; }
        }


        public override void Backup(string file)
        {
            FbBackup backup = new FbBackup();
            backup.ConnectionString = ConnectionString;
            backup.BackupFiles.Add(new FbBackupFile(file, null));
            backup.Verbose = true;
            backup.Options = FbBackupFlags.IgnoreLimbo;
            backup.Execute();
        }


        public override void Restore(string file)
        {
            // Pooled connections are dropped first so that none stays open on the file being
            // replaced.
            FbConnection.ClearAllPools();
            FbRestore restore = new FbRestore();
            restore.ConnectionString = ConnectionString;
            restore.BackupFiles.Add(new FbBackupFile(file, null));
            restore.Verbose = true;
            restore.PageSize = 4096;
            restore.Options = FbRestoreFlags.Create | FbRestoreFlags.Replace;

            // The database file must already exist here, or File.Copy throws before the restore
            // starts.
            string tempfile = Path.GetTempFileName();
            File.Copy(path, tempfile, true);

            try
            {
                restore.Execute();
            }
            catch (FbException exc)
            {
                File.Copy(tempfile, path, true);
                if (exc.Message.Contains("expected backup description record"))
                    throw new InvalidDataException("Ungültige Datensicherung ausgewählt. Möglicherweise altes Sicherungsformat.", exc);

                throw new InvalidDataException(exc.Message, exc);
            }
            finally
            {
                // A failure to delete the temp copy is swallowed so it cannot replace the
                // restore's own result or exception.
                try
                {
                    File.Delete(tempfile);
                }
                catch (IOException)
                { }
            }
        }


        public override void CreateDatabaseIfNotExists(DataSet dataSet, int databaseCurrentVersion)
        {
            // Existence is judged only by the file on disk; an existing file is not inspected or
            // upgraded here.
            if (!File.Exists(path))
                CreateDatabase(connectionString, dataSet, databaseCurrentVersion);
        }


        public override void TestConnection()
        { }
    }
}
