/*
 * Keeps one downloadable module dll in the Modules folder up to date and runs it in its own
 * AppDomain. Update asks the server for a version, downloads a newer dll and marks an update as
 * pending. ProcessMessage loads the dll into a fresh AppDomain on first use and forwards each
 * message to the remote instance. A pending update is applied by unloading that domain once the
 * instance reports no open windows, so the next message loads the new file. State changes are
 * reported through StateChanged, raised on the dispatcher or on the captured synchronization
 * context.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using RenriNex.WebHelper;
using log4net;
using RenriNex.Ambassador.Platform;

namespace ValreRix.Desktop
{
  public class DesktopModule : MarshalByRefObject
  {
    /// <summary>
    /// Folder name shared by the download target and the AppDomain application base.
    /// </summary>
    const string ModulesDirectoryName = "Modules";

    readonly Dispatcher dispatcher;
    readonly String path;

    /// <summary>
    /// Set together by ProcessMessage and cleared together by TryUnload; a non-null moduleInstance
    /// means the module is loaded.
    /// </summary>
    AppDomain appDomain;
    IDesktopModuleInstance moduleInstance;
    /// <summary>
    /// Set when a newer dll has been downloaded; CheckUnloadIfUpdatePending clears it once the old
    /// domain is gone or was never loaded.
    /// </summary>
    bool isUpdatePending;
    /// <summary>
    /// Stays null until Update finds a newer version; each download replaces it.
    /// </summary>
    DownloadState downloadState;

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public DesktopModule(String moduleName, Dispatcher dispatcher)
    {
      // The module folder sits next to the entry executable, as <exe folder>\Modules.
      path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), ModulesDirectoryName);
      this.ModuleName = moduleName;
      this.dispatcher = dispatcher;
    }



    public event EventHandler HasWindowsChanged;

    public event EventHandler StateChanged;

    public String ModuleName { get; }

    /// <summary>
    /// False when no module is loaded.
    /// </summary>
    public bool HasWindows => moduleInstance?.HasWindows ?? false;


    /// <summary>
    /// Builds a new snapshot on every read, so InstalledVersion rereads the dll's file version each
    /// time.
    /// </summary>
    public DesktopModuleState State => new DesktopModuleState
    {
      DownloadState = downloadState,
      InstalledVersion = GetLocalModuleVersion(),
      RunningVersion = runningVersion,
      HasWindows = HasWindows
    };

    /// <summary>
    /// Must be called on a thread with a synchronization context, such as the dispatcher thread,
    /// because both continuations use FromCurrentSynchronizationContext, which throws without one.
    /// A failed version request is only logged at Info level.
    /// </summary>
    public void Update(Uri baseUri)
    {
      GetRemoteModuleVersion(baseUri).ContinueWith(task =>
      {
        try
        {
          // Download the module if the server version is newer than the local one
          if (task.Result > (GetLocalModuleVersion() ?? new Version()))
          {
            // A missing local dll counts as version 0.0, so any server version is downloaded;
            // server 1.2 against local 1.1 downloads, server 1.1 against local 1.1 does not.
            downloadState = new DownloadState();
            StateChanged?.Invoke(this, EventArgs.Empty);

            var moduleFilePath = Path.Combine(path, ModuleName + ".dll");

            if (!Directory.Exists(Path.GetDirectoryName(moduleFilePath)))
            {
              Directory.CreateDirectory(Path.GetDirectoryName(moduleFilePath));
            }

            // Progress updates are posted to the dispatcher so StateChanged listeners run on its
            // thread.
            WebRequestFactory.CreateWebClient().DownloadFileTaskAsync(new Uri(baseUri, "/Desktop/Modules/" + ModuleName + ".dll"), moduleFilePath, progress =>
            {
              dispatcher.BeginInvoke(new Action(() =>
              {
                downloadState.ProgressPercentage = progress;
                StateChanged?.Invoke(this, EventArgs.Empty);
              }));
            }).ContinueWith(download =>
            {
              try
              {
                if (download.IsFaulted)
                {
                  // Rethrows the underlying download error so its message, not the
                  // AggregateException wrapper text, ends up in downloadState.Error.
                  throw download.Exception.GetBaseException();
                }

                isUpdatePending = true;

                // Unloads right away if the running instance has no windows; otherwise the update
                // stays pending until HasWindowsChanged fires.
                CheckUnloadIfUpdatePending();

                downloadState.IsSuccess = true;
                StateChanged?.Invoke(this, EventArgs.Empty);
              }
              catch (Exception ex)
              {
                downloadState.Error = ex.Message;
                StateChanged?.Invoke(this, EventArgs.Empty);
              }
            }, TaskScheduler.FromCurrentSynchronizationContext());
          }
        }
        catch (Exception ex)
        {
          log.Info(ex.Message, ex);
        }

      }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Returns null when the dll is absent; new Version throws if ProductVersion is null or not 2
    /// to 4 numeric parts, so "1.2.3" parses but "1.2-beta" does not.
    /// </summary>
    public Version GetLocalModuleVersion()
    {
      var moduleFilePath = Path.Combine(path, ModuleName + ".dll");

      if (File.Exists(moduleFilePath))
      {
        return new Version(FileVersionInfo.GetVersionInfo(moduleFilePath).ProductVersion);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// The response body must be a version string such as "2.0.1"; a failed request or unparseable
    /// text leaves the returned task faulted. Also needs a synchronization context on the calling
    /// thread.
    /// </summary>
    public Task<Version> GetRemoteModuleVersion(Uri baseUri)
    {
      var uriVersion = new Uri(baseUri, "/desktop/moduleversion/" + ModuleName);
      return Http.DefaultClient.GetStringAsync(uriVersion).ContinueWith(task => new Version(task.Result), TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// The first message after startup or after an unload creates the AppDomain; later messages
    /// reuse the instance. With no dll and nothing loaded, the message is dropped after logging.
    /// </summary>
    public void ProcessMessage(Uri baseUri, String message)
    {
      var moduleFilePath = Path.Combine(path, ModuleName + ".dll");

      if (File.Exists(moduleFilePath) || moduleInstance != null)
      {
        if (moduleInstance == null)
        {
          log.Info("Creating AppDomain");

          // Records the version being loaded, so State keeps reporting it even after a newer dll
          // replaces the file.
          runningVersion = GetLocalModuleVersion();
          StateChanged?.Invoke(this, EventArgs.Empty);

          this.appDomain = AppDomain.CreateDomain(ModuleName, null, new AppDomainSetup
          {
            ApplicationBase = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ModulesDirectoryName),
            // enable loading of assemblies from the module directory
            ShadowCopyFiles = "true"
          }
          );

          // workaround for Costura: load Costura.AssemblyLoader into new AppDomain, then later unload AppDomain
          // https://github.com/Fody/Costura/issues/127
          appDomain.CreateInstanceFromAndUnwrap(moduleFilePath, ModuleName + ".CosturaInitializer");

          // Handlers hooked here are removed in TryUnload before the domain is unloaded.
          this.appDomain.UnhandledException += AppDomainFormularEditor_UnhandledException;

          this.moduleInstance = (IDesktopModuleInstance)this.appDomain.CreateInstanceFromAndUnwrap(moduleFilePath, ModuleName + ".DesktopModuleInstance");
          // The instance is a proxy into the new domain and receives the server base address
          // before its first message.
          this.moduleInstance.UriBase = baseUri;
          this.moduleInstance.HasWindowsChanged += ModuleFactoryFormularEditor_HasWindowsChanged;
          this.moduleInstance.AppDomainShutdownRequested += ModuleFactoryFormularEditor_AppShutdown;
        }

        moduleInstance.ProcessMessage(message);
      }
      else
      {
        log.Error("Cannot create AppDomain because assembly " + moduleFilePath + " does not exists");
      }
    }

    /// <summary>
    /// TryUnload runs later on the dispatcher thread, not on the thread that raised the request.
    /// </summary>
    private void ModuleFactoryFormularEditor_AppShutdown(object sender, EventArgs e)
    {
      log.Info("AppDomain shutdown requested");

      dispatcher.BeginInvoke(new Action(() => { TryUnload(); }));
    }

    private Version runningVersion;

    /// <summary>
    /// Returns true when nothing is loaded or the instance agreed to shut down and its domain was
    /// unloaded; false when the instance refused. force is passed to TryShutdown unchanged.
    /// </summary>
    public bool TryUnload(Boolean force = false)
    {
      if (this.moduleInstance != null)
      {
        log.Info("Unloading AppDomain");

        if (moduleInstance.TryShutdown(force))
        {
          this.moduleInstance.HasWindowsChanged -= ModuleFactoryFormularEditor_HasWindowsChanged;
          this.moduleInstance.AppDomainShutdownRequested -= ModuleFactoryFormularEditor_AppShutdown;
          this.appDomain.UnhandledException -= AppDomainFormularEditor_UnhandledException;

          // Fields are reset after the unload so a later ProcessMessage recreates the domain and
          // instance.
          AppDomain.Unload(this.appDomain);
          this.appDomain = null;

          this.moduleInstance = null;

          this.runningVersion = null;
          StateChanged?.Invoke(this, EventArgs.Empty);

          log.Info("AppDomain unloaded");
          return true;
        }
        else
        {
          log.Info("Unloading AppDomain canceled");
        }

        return false;
      }

      return true;
    }

    /// <summary>
    /// ExceptionObject need not be an Exception, hence the ToString fallback.
    /// </summary>
    private void AppDomainFormularEditor_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      var ex = e.ExceptionObject as Exception;

      if (ex != null)
      {
        log.Fatal(ex);
      }
      else
      {
        log.Fatal(e.ExceptionObject.ToString());
      }
    }

    /// <summary>
    /// Marshals to the dispatcher and applies a pending update first, so closing the module's last
    /// window both triggers the unload and notifies listeners.
    /// </summary>
    private void ModuleFactoryFormularEditor_HasWindowsChanged(object sender, EventArgs e)
    {
      dispatcher.BeginInvoke(new Action(() =>
      {
        CheckUnloadIfUpdatePending();
        HasWindowsChanged?.Invoke(this, EventArgs.Empty);
        StateChanged?.Invoke(this, EventArgs.Empty);
      }));
    }

    /// <summary>
    /// Clears the flag when nothing is loaded or after an unload attempt on a window-less instance;
    /// while windows are open it stays set.
    /// </summary>
    void CheckUnloadIfUpdatePending()
    {
      if (isUpdatePending)
      {
        if (moduleInstance != null)
        {
          if (!moduleInstance.HasWindows)
          {
            TryUnload();

            isUpdatePending = false;
          }
        }
        else
        {
          isUpdatePending = false;
        }
      }
    }

    /// <summary>
    /// A null lease keeps this object reachable from the module's domain for its whole life, since
    /// the remote instance calls back into it through events.
    /// </summary>
    public override Object InitializeLifetimeService()
    {
      return null;
    }
  }
}
