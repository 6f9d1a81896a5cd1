/*
 * Creates and restores database backups through an IConnectionDescription, and manages a folder of
 * automatic backups that may be a local directory or a network share. Whenever the auto-backup
 * path starts with two backslashes, the public operations run inside
 * ExecuteWithOptionalCredentials, which holds a NetworkConnection to that path with the stored
 * credentials while the work runs. Auto backups are named by date inside AutoBackupDirectory,
 * which creates the folder when it is first accessed. After each Autobackup run,
 * GetDeletableAutoBackupFiles decides which older auto backups are removed.
 */
using RenriNex.Entities;
using RenriNex.NetworkHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Abstrahiert die Sicherung und Wiederherstellung von Datenbanken.
    /// </summary>
    public class BackupService : IBackupService
    {
        private readonly IConnectionDescription connectionDescription;

        public BackupService(IConnectionDescription connectionDescription, string autoBackupPath = null, string autoBackupPathUserName = null, string autoBackupPathPassword = null)
        {
            this.connectionDescription = connectionDescription;
            // Without a configured path, the folder is Autosicherungen next to the application
            // directory: a base directory of C:\App\bin\ gives C:\App\Autosicherungen, because the
            // first GetDirectoryName only strips the trailing backslash.
            this.autoBackupPath = !string.IsNullOrWhiteSpace(autoBackupPath)
                ? autoBackupPath
                : Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory)), "Autosicherungen");
            this.autoBackupPathUserName = !string.IsNullOrWhiteSpace(autoBackupPathUserName)
                ? autoBackupPathUserName
                : "NT AUTHORITY\\ANONYMOUS LOGON";
            // A password is kept only when a user name was also supplied, so the anonymous default
            // user always gets an empty password.
            this.autoBackupPathPassword = !string.IsNullOrWhiteSpace(autoBackupPathPassword) && !string.IsNullOrWhiteSpace(autoBackupPathUserName)
                ? autoBackupPathPassword
                : string.Empty;
        }

        #region IBackupService

        public void AutoBackupUnique()
        {
            ExecuteWithOptionalCredentials(() =>
            {
                // Unique names carry the time to the second and the prefix Sicherung, so they
                // never match the Autosicherung pattern used for pruning and are not deleted by
                // Autobackup.
                var autoBackupFile = GetNewUniqueAutoBackupFile(Extension);
                BackupWithOptionalCredentials(autoBackupFile);
            });
        }

        public void Autobackup(string suffix = null)
        {
            ExecuteWithOptionalCredentials(() =>
            {
                // Names hold only the date and the optional suffix, so repeated runs on one day
                // with the same suffix target the same file.
                var autoBackupFile = GetNewAutoBackupFile(Extension, suffix);
                BackupWithOptionalCredentials(autoBackupFile);
                // Pruning runs only after the new backup has been written; if the backup throws,
                // no files are deleted.
                foreach (var deletableFile in GetDeletableAutoBackupFiles(Extension))
                    File.Delete(deletableFile);
            });
        }

        public void BackupWithOptionalCredentials(string fileName)
        {
            // For a network target the database is first written to a local temporary file, which
            // is then copied to the target while a connection to the target's directory is open,
            // overwriting an existing file.
            if (autoBackupPath.StartsWith(@"\\"))
            {
                var temporaryFileName = Path.GetTempFileName();
                Backup(temporaryFileName);
                using (new NetworkConnection(Path.GetDirectoryName(fileName), new NetworkCredential(autoBackupPathUserName, autoBackupPathPassword)))
                {
                    File.Copy(temporaryFileName, fileName, true);
                }
                try
                {
                    File.Delete(temporaryFileName);
                }
                catch (IOException)
                {
                    // Fehler wird ignoriert, falls die temporäre Datei (gelegentlich) nicht gelöscht
                    // werden kann, weil noch von irgendwo anders darauf zugegriffen wird.
                    // Bei Gelegenheit wird das aufmerksame Betriebssystem sich darum kümmern.
                }
            }
            else
            {
                Backup(fileName);
            }
        }

        public void Backup(string fileName)
        {
            connectionDescription.Backup(fileName);
            // An output file of zero bytes is rejected with a Win32Exception, and that file is
            // left in place.
            if (new FileInfo(fileName).Length == 0)
                throw new Win32Exception("Die erstellte Datensicherung enthält keine Daten.");
        }

        public void Restore(string fileName)
        {
            ExecuteWithOptionalCredentials(() =>
            {
                // The file is first read as a zip archive, and its entry Datenbank.fsdbbak is
                // extracted into the temp directory, replacing any earlier copy, before the
                // restore runs from that copy. If the archive has no such entry, First throws an
                // InvalidOperationException, which is not handled here.
                try
                {
                    // Zip-Datei angegeben
                    using (var zipFile = Ionic.Zip.ZipFile.Read(fileName))
                        zipFile.Entries.First(entry => entry.FileName == "Datenbank.fsdbbak").Extract(Path.GetTempPath(), Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    var bakFileName = Path.Combine(Path.GetTempPath(), "Datenbank.fsdbbak");
                    connectionDescription.Restore(bakFileName);
                }
                catch (Ionic.Zip.ZipException)
                {
                    // A file the zip library rejects as an archive is passed to Restore unchanged
                    // and treated as a plain backup.
                    connectionDescription.Restore(fileName);
                }
            });
        }

        public IEnumerable<string> GetAutoBackups()
        {
            // Both naming schemes match the pattern, and sorting uses the full path string in
            // descending order, so newer dates come first within each prefix and all Sicherung
            // files come before all Autosicherung files.
            return ExecuteWithOptionalCredentials<string[]>(() => Directory.GetFiles(AutoBackupDirectory, "*" + Extension).OrderByDescending(f => f).ToArray());
        }

        #endregion

        #region Non-public members

        /// <summary>
        /// Used both when file names are built and in the search patterns for listing and pruning.
        /// </summary>
        public const string Extension = ".fsobak";
        private const string DirNameAutosicherungen = "ValreRix Autosicherungen";
        private const string FilePrefixAutosicherung = "Autosicherung";

        private readonly string autoBackupPath;
        private readonly string autoBackupPathUserName;
        private readonly string autoBackupPathPassword;

        /// <summary>
        /// Führt eine Aktion aus. Falls der Autosicherungsordner ein Netzwerkpfad ist, wird die Aktion mit den hinterlegten
        /// Anmelde-Informationen ausgeführt.
        /// </summary>
        /// <param name="action"></param>
        private void ExecuteWithOptionalCredentials(Action action)
        {
            // The Action overload wraps the call in a Func that returns null, so both overloads
            // use the same connection handling.
            ExecuteWithOptionalCredentials<object>(() =>
            {
                action();
                return null;
            });
        }

        private T ExecuteWithOptionalCredentials<T>(Func<T> func)
        {
            NetworkConnection networkConnection = null;
            // Only a path starting with two backslashes is treated as a network share; for local
            // paths func runs without a connection.
            if (autoBackupPath.StartsWith(@"\\"))
            {
                networkConnection = new NetworkConnection(autoBackupPath, new NetworkCredential(autoBackupPathUserName, autoBackupPathPassword));
            }

            T result = func();

            if (networkConnection != null)
                networkConnection.Dispose();

            return result;
        }

        private string AutoBackupDirectory
        {
            get
            {
                // The folder is created on demand, so every caller that reads or writes auto
                // backups can rely on it existing.
                if (!Directory.Exists(autoBackupPath))
                    Directory.CreateDirectory(autoBackupPath);

                return autoBackupPath;
            }
        }

        /// <summary>
        /// Gibt alle im Autosicherungsordner gefundenen Autosicherungen zurück, welche gelöscht werden dürfen.
        /// Behalten werden die Autosicherungen der letzten 7 Tage sowie innerhalb der letzten 60 Tage
        /// jeweils die älteste Autosicherung eines Monats.
        /// </summary>
        /// <returns>Löschbare Backupdateien</returns>
        private IEnumerable<string> GetDeletableAutoBackupFiles(string ext)
        {
            var files = new List<string>(Directory.GetFiles(AutoBackupDirectory, $"{FilePrefixAutosicherung}*{ext}"));
            // Only files starting with Autosicherung are candidates, and they are sorted oldest
            // first by last write time so the loop below picks the oldest file of each month.
            files.Sort((file1, file2) => new FileInfo(file1).LastWriteTime.CompareTo(new FileInfo(file2).LastWriteTime));
            var selectedFiles = new List<string>();
            foreach (var file in files)
            {
                var info = new FileInfo(file);
                // Files whose write date is more than 60 days back are never selected, so they
                // stay deletable.
                if (info.LastWriteTime.Date < DateTime.Now.Date.AddDays(-60))
                    continue;

                // A file is selected only if no older file from the same month and year was
                // selected before it; of two files written 40 and 35 days ago in the same month,
                // only the 40-day one is selected.
                if (selectedFiles.Any(selectedFile =>
                {
                    var selectedInfo = new FileInfo(selectedFile);
                    return selectedInfo.LastWriteTime.Month == info.LastWriteTime.Month
                        && selectedInfo.LastWriteTime.Year == info.LastWriteTime.Year;
                }))
                {
                    continue;
                }

                selectedFiles.Add(file);
            }

            // Everything is deletable except files written in the last 7 days and the selected
            // monthly files. A file 20 days old that is not the oldest of its month is deleted,
            // while a file 3 days old is kept.
            return files.Except(files.Where(file => new FileInfo(file).LastWriteTime.Date >= DateTime.Now.Date.AddDays(-7)).Union(selectedFiles));
        }

        private string GetNewAutoBackupFile(string ext, string suffix)
        {
            if (suffix != null)
                return Path.Combine(AutoBackupDirectory, $@"{FilePrefixAutosicherung}-{DateTime.Now:yyyy-MM-dd}--{suffix}{ext}");
            return Path.Combine(AutoBackupDirectory, $@"{FilePrefixAutosicherung}-{DateTime.Now:yyyy-MM-dd}{ext}");
        }

        private string GetNewUniqueAutoBackupFile(string ext)
        {
            return Path.Combine(AutoBackupDirectory, $@"{"Sicherung"}-{DateTime.Now:yyyy-MM-dd--HH-mm-ss}{ext}");
        }

        #endregion
    }
}
