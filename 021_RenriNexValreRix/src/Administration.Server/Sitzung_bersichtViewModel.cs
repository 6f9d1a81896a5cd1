/*
 * Shows the server's active browser sessions and the desktop client state behind each one. The
 * outer view model subscribes to the session collection's count and state events and posts the
 * handling to the synchronization context captured at construction. It merges the active session
 * states into an observable collection with one view model per session. Each session view model
 * subscribes to the desktop service's StateChanged event, rereads its client state on its own
 * captured context, formats it as strings and merges the per-module states into a fixed list built
 * from all module descriptions. The subscriptions are removed in Dispose and OnDisposed.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using RenriNex.Ambassador.Platform;
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.Schema;
using RenriNex.ViewModels;
using ValreRix;
using log4net;

namespace RenriNex.ValreRix.Administration;

[Workflow()]
public class SessionÜbersichtViewModel : ViewViewModel
{
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType);
    private readonly IAdminServerState serverState;
    private readonly BrowserSessionCollection browserSessions;
    private readonly IDesktopService desktopService;
    /// <summary>
    /// Captured in the constructor, so the collection event handlers below run their work on the
    /// creating thread's context rather than on the thread that raised the event.
    /// </summary>
    private readonly SynchronizationContext? synchronizationContext;

    /// <summary>
    /// Holds the display name and the available server-side version of one desktop module; the
    /// outer constructor fills both with an object initializer.
    /// </summary>
    public class DesktopModuleDescriptionViewModel:ViewModel
    {
        public DesktopModuleDescriptionViewModel(ViewModel owner):base(owner)
        {
        }

        [Remote(Fetch = true)]
        public string DisplayString { get; set; } = null!;

        [Remote(Fetch = true)]
        public string AvailableVersion { get; set; } = null!;
    }

    public class BrowserSessionStateViewModel : ViewModel, INotifyPropertyChanged
    {
        private readonly IDesktopService desktopService;
        private readonly SynchronizationContext? synchronizationContext;

        /// <summary>
        /// User identity and address are fixed here, while the client-state properties are
        /// refreshed from the desktop service whenever it reports a change.
        /// </summary>
        public BrowserSessionStateViewModel(ViewModel owner, BrowserSessionState state, IDesktopService desktopService) : base(owner)
        {
            State = state;
            this.desktopService = desktopService;
            this.synchronizationContext = SynchronizationContext.Current;
            UserName = state.UserName;
            // A missing IP address or user agent becomes an empty string, so the remote properties
            // are never null.
            IpAddress = state.RemoteIPAddress?.ToString() ?? String.Empty;
            UserAgent = state.UserAgent ?? String.Empty;
            DesktopId = state.DesktopId.ToString();
            // One module view model is created for every known description, whatever the client
            // reports, and ToList keeps these same instances so later merges update them in place.
            ModuleStates = DesktopModuleDescription.All.Select(description => new DesktopModuleStateViewModel(this, description)).ToList();

            // The handler is attached before the first refresh, and UpdateSessionState fills the
            // client-state properties immediately instead of waiting for the first event.
            desktopService.StateChanged += DesktopService_StateChanged;
            UpdateSessionState();
        }
        protected override void OnDisposed()
        {
            // Detaching here stops the desktop service from calling into a disposed view model.
            desktopService.StateChanged -= DesktopService_StateChanged;
            base.OnDisposed();
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The outer MergeSessionStates uses this as the key that matches view models to active
        /// sessions.
        /// </summary>
        internal BrowserSessionState State { get; }

        #region User

        [Remote(Fetch = true)]
        public string UserName { get; }

        [Remote(Fetch = true)]
        public string IpAddress { get; }

        [Remote(Fetch = true)]
        public string UserAgent { get; }

        #endregion

        #region ClientState

        [Remote(Fetch = true)]
        public string? MachineName { get; private set; }

        [Remote(Fetch = true)]
        public string? DesktopId { get; private set; }

        [Remote(Fetch = true)]
        public string? DesktopFreeMemory { get; private set; }

        [Remote(Fetch = true)]
        public string? DesktopUsedMemory { get; private set; }

        [Remote(Fetch =true)]
        public string? DesktopDotNetVersion { get; private set; }

        [Remote(Fetch = true)]
        public DownloadState? DownloadState { get; private set; }

        [Remote(Fetch = true)]
        public string? DesktopRunningVersion { get; private set; }

        [Remote(Fetch = true)]
        public IEnumerable<DesktopModuleStateViewModel> ModuleStates { get; }
        #endregion

        private void DesktopService_StateChanged(object? sender, EventArgs e)
        {
            // StateChanged is not filtered by desktop, so every session view model rereads its own
            // state by DesktopId, posted to the context captured at construction.
            synchronizationContext.Post(delegate
            {
                UpdateSessionState();
            }, null);
        }

        private void UpdateSessionState()
        {
            // The client state may be null, for example when no desktop has reported for this
            // DesktopId; every field below then falls back to an empty string or null.
            var desktopClientState = desktopService.GetClientState(State.DesktopId);

            MachineName = desktopClientState?.MachineName ?? String.Empty;
            // Bytes are shown as whole megabytes, so 2,147,483,648 bytes becomes "2048 MB".
            DesktopFreeMemory = desktopClientState?.FreeMemory is { } freeMemory ? $"{freeMemory / 1024 / 1024} MB" : String.Empty;
            DesktopUsedMemory = desktopClientState?.UsedMemory is { } usedMemory ? $"{usedMemory / 1024 / 1024} MB" : String.Empty;
            DesktopDotNetVersion = desktopClientState?.DotNetVersion ?? String.Empty;
            DownloadState = desktopClientState?.DownloadState;
            DesktopRunningVersion = desktopClientState?.RunningVersion?.ToString() ?? String.Empty;

            // Change notifications are raised for all six properties on every refresh, whether or
            // not a value changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MachineName)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DesktopFreeMemory)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DesktopUsedMemory)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DesktopDotNetVersion)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DownloadState)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DesktopRunningVersion)));

            // Module view models are matched to the reported dictionary by module name. Matched
            // ones receive the reported state, and the delegate that gets only a view model resets
            // it with null. With no client state, an empty dictionary is passed, so no module is
            // matched.
            ModuleStates.Merge(desktopClientState?.ModuleStates ?? new Dictionary<string, DesktopModuleState>(), 
                vmModuleState => vmModuleState.Description.ModuleName,
                moduleState => moduleState.Key,
                delegate (KeyValuePair<string, DesktopModuleState> moduleState) { return null!; },
                delegate (DesktopModuleStateViewModel vmModuleState, KeyValuePair<string, DesktopModuleState> moduleState)
                {
                    vmModuleState.UpdateModuleState(moduleState.Value);
                },
                delegate (DesktopModuleStateViewModel vmModuleState)
                {
                    vmModuleState.UpdateModuleState(null);
                });
        }
    }

    /// <summary>
    /// Per-module state of one desktop client; it starts empty and is filled only through
    /// UpdateModuleState.
    /// </summary>
    public class DesktopModuleStateViewModel : ViewModel, INotifyPropertyChanged
    {
        public DesktopModuleStateViewModel(ViewModel owner, DesktopModuleDescription description) : base(owner)
        {
            Description = description;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        internal DesktopModuleDescription Description { get; }

        [Remote(Fetch = true)]
        public DownloadState DownloadState { get; private set; }

        [Remote(Fetch = true)]
        public string InstalledVersion { get; private set; } = null!;

        [Remote(Fetch = true)]
        public string RunningVersion { get; private set; } = null!;

        [Remote(Fetch = true)]
        public bool HasWindows { get; private set; }

        /// <summary>
        /// A null state clears the versions to empty strings and HasWindows to false, then raises
        /// change notifications for all four properties.
        /// </summary>
        public void UpdateModuleState(DesktopModuleState? moduleState)
        {
            DownloadState = moduleState?.DownloadState;
            InstalledVersion = moduleState?.InstalledVersion?.ToString() ?? string.Empty;
            RunningVersion = moduleState?.RunningVersion?.ToString() ?? string.Empty;
            HasWindows = moduleState?.HasWindows ?? false;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DownloadState)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InstalledVersion)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RunningVersion)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasWindows)));
        }
    }

    public SessionÜbersichtViewModel(ViewModel? owner, IDesktopService desktopService) : base(owner)
    {
        this.desktopService = desktopService;
        this.serverState = Resolve<IAdminServerState>()!;
        this.browserSessions = serverState.BrowserSessions;
        this.synchronizationContext = SynchronizationContext.Current;
        // IsOffline is raised whenever the server state's UserServerStatus changes.
        Bind.ValueBindingHelper.ToSource(Bind.ValueBindingHelper.BindAction(this, delegate
        {
            RaisePropertyChanged(() => IsOffline);
        }), serverState, x => x.UserServerStatus);
        
        // Both handlers are attached before the first MergeSessionStates, so sessions that change
        // right after construction are also picked up.
        browserSessions.ActiveSessionCountChanged += BrowserSessions_ActiveSessionCountChanged;
        browserSessions.ActiveSessionStatesChanged += BrowserSessions_ActiveSessionStatesChanged;
        MergeSessionStates();

        // The available desktop version is read once at construction and does not refresh.
        this.DesktopAvailableVersion = this.desktopService.GetDesktopVersion().ToString();
        // The Select is deferred, so module versions are queried and new view models created when
        // the sequence is enumerated, and again on each enumeration.
        this.DesktopModules = DesktopModuleDescription.All.Select(d => new DesktopModuleDescriptionViewModel(this)
        {
            DisplayString = d.DisplayString,
            AvailableVersion = this.desktopService.GetModuleVersion(d.ModuleName).ToString(),
        });
    }


    /// <summary>
    /// Detaching both handlers keeps the shared session collection from calling into a disposed
    /// view model.
    /// </summary>
    public override void Dispose()
    {
        browserSessions.ActiveSessionStatesChanged -= BrowserSessions_ActiveSessionStatesChanged;
        browserSessions.ActiveSessionCountChanged -= BrowserSessions_ActiveSessionCountChanged;

        base.Dispose();
    }

    public bool IsOffline => serverState.UserServerStatus == UserServerStatus.NotRunning;
    public ICommand? CommandStartUserServer => Store.GetCommand(() => CommandStartUserServer, delegate()
    {
        serverState.StartUserServer();
    });

    [Remote(Fetch = true)]
    public int SessionCount => this.browserSessions.ActiveSessionCount;

    [Remote(Fetch = true)]
    public IEnumerable<string> SessionUserNames => this.browserSessions.ActiveSessionUserNames;

    [Remote(Fetch = true)]
    public string DesktopAvailableVersion { get; }
    [Remote(Fetch = true)]
    public ICollection<BrowserSessionStateViewModel> SessionStates { get; } = new ObservableCollection<BrowserSessionStateViewModel>();

    [Remote(Fetch = true)]
    public IEnumerable<DesktopModuleDescriptionViewModel> DesktopModules { get; }

    #region Handlers
    /// <summary>
    /// The count change is posted to the captured context before SessionCount is raised.
    /// </summary>
    private void BrowserSessions_ActiveSessionCountChanged(object? sender, EventArgs e)
    {
        synchronizationContext.Post(delegate
        {
            RaisePropertyChanged(() => SessionCount);
        }, null);
    }

    private void BrowserSessions_ActiveSessionStatesChanged(object? sender, EventArgs e)
    {
        synchronizationContext.Post(delegate
        {
            MergeSessionStates();
        }, null);
    }
    #endregion

    #region SessionState handling
    private void MergeSessionStates()
    {
        // Merge runs over an array copy because the remove delegate changes SessionStates during
        // the merge. Each session state object is its own key. New states get a view model that is
        // added to the collection, existing ones need no update, and view models for ended
        // sessions are removed. The final ToList enumerates whatever sequence Merge returns.
        this.SessionStates.ToArray().Merge(browserSessions.ActiveSessionStates,
            vm => { return vm.State; },
            s => s,
            s => AddSessionState(new BrowserSessionStateViewModel(this, s, this.desktopService)),
            null,
            vm => SessionStates.Remove(vm)).ToList();
    }

    /// <summary>
    /// This returns the same instance it adds, so it can serve as the merge's create delegate.
    /// </summary>
    private BrowserSessionStateViewModel AddSessionState(BrowserSessionStateViewModel vm)
    {
        SessionStates.Add(vm);
        return vm;
    }
    #endregion
}
