/*
 * Updates the running program itself from the server. The new executable is downloaded into an
 * "update" folder next to the running assembly. It is installed by raising CloseEvent with Force
 * set to true and then starting the downloaded file. Execute is the gentle path: it compares the
 * server version with the local product version, reports progress through DownloadState and
 * DownloadStateChanged, and installs only once no module has windows open. Each module's
 * HasWindowsChanged event repeats that check. ForceUpdateIfNecessary asks the server whether the
 * current API version needs an update, and if so downloads and installs at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenriNex;
using RenriNex.Ambassador.Platform;
using RenriNex.WebHelper;
using log4net;

namespace ValreRix.Desktop
{
    public class UpdateMySelf
    {
        private readonly Uri uriBase;
        private readonly IEnumerable<DesktopModule> modules;

        private readonly string exePath;
        private readonly string updatePath;
        /// <summary>
        /// Taken from Application.ProductName, not from the file name in exePath.
        /// </summary>
        private readonly string exeFileNameWoExtension;
        private readonly string destFilePath;

        public UpdateMySelf(Uri uriBase, IEnumerable<DesktopModule> modules)
        {
            this.uriBase = uriBase;
            this.modules = modules;

            exePath = Assembly.GetExecutingAssembly().Location;
            updatePath = Path.Combine(Path.GetDirectoryName(exePath), "update");
            exeFileNameWoExtension = Application.ProductName;
            destFilePath = Path.Combine(updatePath, exeFileNameWoExtension + ".exe");
            LocalVersion = new Version(FileVersionInfo.GetVersionInfo(exePath).ProductVersion);

            foreach (var module in modules)
            {
                // Every change in a module's windows re-checks whether a downloaded update can now
                // be installed.
                module.HasWindowsChanged += (sender, e) => CheckInstallIfUpdatePending();
            }
        }

        public class ForceEventArgs : EventArgs
        {
            public ForceEventArgs(bool force = false)
            {
                Force = force;
            }

            public bool Force { get;  }
        }

        public Version LocalVersion { get; }
        public DownloadState DownloadState { get; private set; }
        public event EventHandler<ForceEventArgs> CloseEvent;
        public event EventHandler DownloadStateChanged;

        /// <summary>
        /// The task yields true once the install was started and false when the server returned no
        /// URL; errors from the request or the download fault it.
        /// </summary>
        public Task<bool> ForceUpdateIfNecessary()
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            Http.DefaultClient.GetStringAsync(new Uri(uriBase, $"/desktop/updateurlifnecessary/{DesktopConfiguration.CurrentApiVersion}"))
                .ContinueWith(task =>
                {
                    try
                    {
                        // Result throws AggregateException if the request failed; the outer catch
                        // unwraps it to the base exception.
                        var urlString = task.Result;

                        // Download if differing versions
                        if (!String.IsNullOrEmpty(urlString))
                        {
                            if (Directory.Exists(updatePath))
                            {
                                // Removes the whole folder first so no earlier download is left
                                // next to the new one.
                                Directory.Delete(updatePath, true);
                            }
                            Directory.CreateDirectory(updatePath);

                            var client = WebRequestFactory.CreateWebClient();
                            client.DownloadFileTaskAsync(new Uri(uriBase, "/Desktop/" + Application.ProductName + ".exe"), destFilePath)
                                  .ContinueWith(download =>
                                  {
                                      try
                                      {
                                          if (download.IsFaulted)
                                          {
                                              throw download.Exception.GetBaseException();
                                          }

                                          // Install happens before the task result is set, so
                                          // CloseEvent subscribers run first.
                                          ForceInstall();

                                          taskCompletionSource.SetResult(true);
                                      }
                                      catch (Exception e)
                                      {
                                          taskCompletionSource.SetException(e);
                                      }
                                  },
                                  TaskScheduler.FromCurrentSynchronizationContext());
                        }
                        else
                        {
                            taskCompletionSource.SetResult(false);
                        }
                    }
                    catch (Exception e)
                    {
                        taskCompletionSource.SetException(e.GetBaseException());
                    }
                },
                TaskScheduler.FromCurrentSynchronizationContext());
            return taskCompletionSource.Task;
        }

        public void Execute()
        {
            Http.DefaultClient.GetStringAsync(new Uri(uriBase, "/desktop/desktopversion"))
                .ContinueWith(task => 
                    {
                        // Versions compare part by part, so a server version of 1.10.0 counts as
                        // newer than a local 1.9.5.
                        Version serverVersion = new Version(task.Result);
                        if (serverVersion > LocalVersion)
                        {
                            // A fresh state object for each download; subscribers read progress,
                            // success and error from it.
                            DownloadState = new DownloadState();
                            DownloadStateChanged?.Invoke(this, EventArgs.Empty);

                            if (Directory.Exists(updatePath))
                            {
                                Directory.Delete(updatePath, true);
                            }
                            Directory.CreateDirectory(updatePath);

                            var client = WebRequestFactory.CreateWebClient();
                            client.DownloadFileTaskAsync(new Uri(uriBase, "/Desktop/" + Application.ProductName + ".exe"), destFilePath, progressPercentage =>
                                      {
                                          // Called for each progress report, updating the
                                          // percentage and notifying subscribers every time.
                                          DownloadState.ProgressPercentage = progressPercentage;
                                          DownloadStateChanged?.Invoke(this, EventArgs.Empty);
                                      })
                                  .ContinueWith(download =>
                                      {
                                          try
                                          {
                                              if (download.IsFaulted)
                                              {
                                                  throw download.Exception.GetBaseException();
                                              }
                                              DownloadState.IsSuccess = true;
                                              DownloadStateChanged?.Invoke(this, EventArgs.Empty);

                                              // Installation waits until no module has windows
                                              // open; otherwise the next HasWindowsChanged event
                                              // retries.
                                              CheckInstallIfUpdatePending();
                                          }
                                          catch (Exception e)
                                          {
                                              // On failure only the message is recorded; the
                                              // partial file is not removed here.
                                              DownloadState.Error = e.Message;
                                              DownloadStateChanged?.Invoke(this, EventArgs.Empty);
                                          }
                                      },
                                      TaskScheduler.FromCurrentSynchronizationContext());
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Compares the downloaded file's product version with the local one. A newer file is
        /// installed when no module has windows open, and a file that is not newer is deleted. An
        /// empty version string leaves the file alone.
        /// </summary>
        private void CheckInstallIfUpdatePending()
        {
            if (File.Exists(destFilePath))
            {
                var updateVersionString = FileVersionInfo.GetVersionInfo(destFilePath).ProductVersion;
                if (!String.IsNullOrEmpty(updateVersionString))
                {
                    if (new Version(updateVersionString) > LocalVersion)
                    {
                        // With no modules, All returns true and the install goes ahead.
                        if (modules.All(m => !m.HasWindows))
                        {
                            ForceInstall();
                        }
                    }
                    else
                    {
                        try
                        {
                            File.Delete(destFilePath);
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be deleted, for example because it is locked, is
                            // only logged.
                            log.Info(ex.Message, ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises CloseEvent synchronously before starting the new executable; only a
        /// Win32Exception from Process.Start is caught and logged here, and other exceptions reach
        /// the caller.
        /// </summary>
        private void ForceInstall()
        {
            try
            {
                log.Info("Requesting shutdown");
                CloseEvent?.Invoke(this, new ForceEventArgs(true));
                log.Info("Starting self");
                Process.Start(destFilePath);
            }
            catch (Win32Exception e)
            {
                log.Error(e.Message, e);
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
