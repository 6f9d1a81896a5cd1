/*
 * Checks a remote location every 30 seconds for a newer program version, downloads the matching
 * installer and runs it silently, reporting progress through remotely exposed properties.
 * StartBackGroundThread must be called to begin; each cycle reads the first Schule from the
 * database and uses its Serial to fetch a text file holding the latest version. That version is
 * compared with the running and last-installed versions to choose between reporting Aktuell and
 * the download/install path. Status, DownloadProgress and Fehlertext share one lock, and each
 * raises its change event after every assignment.
 */
namespace RenriNex.ValreRix.Basismodul
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using RenriNex.Entities;
    using RenriNex.Remoting.Server;

    using log4net;

    // ReSharper disable once ClassNeverInstantiated.Global
    public class Update
    {
        /// <summary>
        /// Values the background loop assigns to Status; Fehler is set for any exception in a
        /// cycle, with Fehlertext holding its message.
        /// </summary>
        public enum State
        {
            Aktuell,
            Verfügbar,
            Downloading,
            Install,
            Fehler,
            Installed
        }

        /// <summary>
        /// Joined as prefix + Serial + ".txt" and resolved against urlBase, so each Schule serial
        /// has its own version file.
        /// </summary>
        private const string urlRelLatestVersion = "latestversion-";

        private static readonly ILog log = LogManager.GetLogger(typeof(Update));
        private readonly IAutoUpdateCommandLineOptions options;
        private readonly string urlBase;
        private readonly Version currentVersion;
        private readonly ItemPersistenceService<BasisItemContext> persistenceService;

        /// <summary>
        /// Guards status, downloadProgress and fehlertext, which are written by the background
        /// thread and read through remote property getters.
        /// </summary>
        private readonly object syncRoot = new object();
        private State status;
        private int downloadProgress;
        private string fehlertext;
        /// <summary>
        /// Starts equal to currentVersion and is raised after each install, so a version already
        /// installed is not downloaded again in later cycles while the running process still
        /// reports the old currentVersion.
        /// </summary>
        private Version installedVersion;
        private const string Prefix = "ValreRix-365-Update-";
        private const string Suffix = ".exe";

        public Update(IAutoUpdateCommandLineOptions options, IConfigurationService configurationService)
        {
            this.options = options;
            // A null, empty or whitespace UpdateUrl falls back to the built-in base address;
            // relative names are later resolved with new Uri(base, name), so a base without a
            // trailing slash has its last segment replaced.
            if (string.IsNullOrWhiteSpace(options.UpdateUrl))
            {
                urlBase = "https://data.example/updates/schule-online/";
            }
            else
            {
                urlBase = options.UpdateUrl;
            }

            currentVersion = (Assembly.GetEntryAssembly() ?? typeof(Update).Assembly).GetName().Version; // ohne Programm (Testlauf): die Version der Bibliothek
            installedVersion = currentVersion;

            // Opened once here; the background thread creates a fresh context from it on every
            // cycle.
            persistenceService = configurationService.CreatePersistenceServiceFactory(null).CreatePersistenceService(conflictSolver: null);
        }

        public event EventHandler StatusChanged;

        [Remote]
        public State Status
        {
            get
            {
                lock (syncRoot)
                {
                    return status;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    status = value;
                }

                // Raised after the lock is released, so handlers that read properties back do not
                // run while holding syncRoot; it fires on every assignment, even when the value is
                // unchanged.
                StatusChanged.InvokeSafe(this);
            }
        }

        public event EventHandler DownloadProgressChanged;

        [Remote]
        public int DownloadProgress
        {
            get
            {
                lock (syncRoot)
                {
                    return downloadProgress;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    downloadProgress = value;
                }

                DownloadProgressChanged.InvokeSafe(this);
            }
        }

        public event EventHandler FehlertextChanged;

        [Remote]
        public string Fehlertext
        {
            get
            {
                lock (syncRoot)
                {
                    return fehlertext;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    fehlertext = value;
                }

                FehlertextChanged.InvokeSafe(this);
            }
        }

        /// <summary>
        /// Reports the running assembly's version, not installedVersion, so it stays unchanged
        /// after an update until the program restarts.
        /// </summary>
        [Remote]
        public string CurrentVersion
        {
            get { return currentVersion.ToString(); }
        }

        public void StartBackGroundThread()
        {
            // The loop never exits; IsBackground lets the process end without waiting for it.
            new Thread(() =>
                {
                    var warned = false;
                    while (true)
                    {
                        // The first check also waits 30000 ms (30 seconds), and download and
                        // install run synchronously, so the next wait starts only after they
                        // finish.
                        Thread.Sleep(30000);
                        try
                        {
                            Schule schule = null;
                            // The context and transaction are disposed before any network work; if
                            // no Schule exists the cycle does nothing and Status is left as it
                            // was.
                            using (BasisItemContext itemContext = persistenceService.CreateContext(null))
                            {
                                using (ItemContextTransaction<BasisItemContext> transaction = itemContext.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                                {
                                    schule = transaction.Query<Schule>().FirstOrDefault();
                                }
                            }

                            if (schule != null)
                            {
                                Version latest = GetLatestOnlineUpdateVersion(schule);

                                // Only exact equality sets Aktuell; e.g. current 1.0, installed
                                // 1.1 after an update, latest 1.1 matches neither branch, so
                                // Status stays Installed.
                                if (currentVersion == latest)
                                {
                                    Status = State.Aktuell;
                                }

                                // Steps run in order Verfügbar, Downloading, Install, Installed;
                                // installedVersion is raised only once ExecuteInstall has
                                // returned.
                                if (installedVersion < latest)
                                {
                                    Status = State.Verfügbar;
                                    Status = State.Downloading;
                                    string update = Download(latest);
                                    Status = State.Install;
                                    ExecuteInstall(update);
                                    installedVersion = latest;
                                    Status = State.Installed;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the first exception is logged, so a lasting failure does not
                            // write a warning every 30 seconds; every failure still updates
                            // Fehlertext and Status.
                            if (!warned)
                            {
                                warned = true;
                                log.Warn(ex.Message, ex);
                            }

                            Fehlertext = ex.Message;
                            Status = State.Fehler;
                        }
                    }
                })
                {
                    IsBackground = true
                }.Start();
        }

        /// <summary>
        /// Runs the installer with silent arguments and the directory two levels above the
        /// application base directory as target path, blocking until it exits; a Win32Exception
        /// from starting it is logged and not rethrown.
        /// </summary>
        public void ExecuteInstall(string localFile)
        {
            var directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var processStartInfo =
                new ProcessStartInfo(localFile)
                {
                    Arguments = $@"/silent /AutoUpdate=true /Path=""{directoryInfo.Parent.Parent.FullName}""",
                    ErrorDialog = false,
                };
            try
            {
                Process.Start(processStartInfo).WaitForExit();
            }
            catch (Win32Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private string GetUpdateFileName(Version version)
        {
            return $"{Prefix}{version}{Suffix}";
        }

        /// <summary>
        /// Downloads into a ".part" file in the temp folder, handing the final path as finishFile,
        /// and forwards each progress percentage to DownloadProgress, always returning true from
        /// the callback.
        /// </summary>
        private string Download(Version version)
        {
            var part = Path.Combine(Path.GetTempPath(), $"{GetUpdateFileName(version)}.part");

            var source = new Uri(new Uri(urlBase), GetUpdateFileName(version)).ToString();
            var destination = Path.Combine(Path.GetTempPath(), GetUpdateFileName(version));

            Downloader.DownloadFile(
                source,
                part,
                percentage =>
                    {
                        DownloadProgress = percentage;
                        return true;
                    },
                finishFile: destination);

            // A leftover part file is removed afterwards; an IOException on delete is ignored
            // because the finished installer is already at destination.
            try
            {
                if (File.Exists(part))
                {
                    File.Delete(part);
                }
            }
            catch (IOException)
            {
                // Egal!
            }

            return destination;
        }

        /// <summary>
        /// Downloads the version file into a new temp file and parses its trimmed text as a
        /// Version; ArgumentException and OverflowException from parsing are rethrown as
        /// FormatException, and the temp file is deleted in every case.
        /// </summary>
        private Version GetLatestOnlineUpdateVersion(Schule schule)
        {
            var tempFile = Path.GetTempFileName();
            try
            {
                Downloader.DownloadFile(new Uri(new Uri(urlBase), urlRelLatestVersion + schule.Serial + ".txt").ToString(), tempFile);
                return new Version(File.ReadAllText(tempFile).Trim());
            }
            catch (ArgumentException ex)
            {
                throw new FormatException(ex.Message, ex);
            }
            catch (OverflowException ex)
            {
                throw new FormatException(ex.Message, ex);
            }
            finally
            {
                File.Delete(tempFile);
            }
        }
    }
}
