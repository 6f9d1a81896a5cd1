/*
 * DesktopService keeps one entry per desktop id for clients that connect over socket sessions. It
 * stores each client's reported state and the state of open instances, and raises events when
 * either changes. DesktopDialogModel listens to those events for its own session's desktop id and
 * instance id, hands them to the context it was created on, and works out a display phase from the
 * client, module and instance state. When no client is connected, the dialog starts a download of
 * the desktop executable with the encoded connection settings in its file name. It sends its
 * message once the module is installed. DesktopConfiguration encodes and decodes that connection
 * text.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace RenriNex.Ambassador.Platform
{
  /// <summary>
  /// Shows one message being delivered to the desktop client tied to the current browser session.
  /// Send shows the dialog, and the service callbacks push it through the phases until the instance
  /// closes it.
  /// </summary>
  public class DesktopDialogModel : DialogModel
  {
    private readonly IDesktopService desktopService;
    private readonly BrowserSessionState sessionState;
    /// <summary>
    /// Captured in the constructor so that service callbacks, which are raised from whichever
    /// thread changed the state, are replayed through BeginInvoke on this context before any fields
    /// or events are touched.
    /// </summary>
    private readonly SynchronizationContext synchronizationContext;
    private DesktopMessage desktopMessage;
    private Guid instanceId;
    /// <summary>
    /// Set once the message has been handed to the service. SendIfReady checks it so the message
    /// goes out at most once per dialog.
    /// </summary>
    private bool messageSent;
    /// <summary>
    /// Latched when the client state vanishes after a message was sent. It is never reset, and it
    /// forces ClientPhase to Error along with a fixed error text.
    /// </summary>
    private bool disconnectAfterMessageSent;
    private DesktopClientState clientState;
    private DesktopInstanceState instanceState;

    public DesktopDialogModel(ViewModel owner)
      : base(owner)
    {
      desktopService = Resolve<IDesktopService>();
      sessionState = Resolve<BrowserSessionState>();
      synchronizationContext = SynchronizationContext.Current;

      // Reads the current client and instance state up front, so the phase properties have values
      // before any change event arrives.
      UpdateClientState();
      UpdateInstanceState();
      desktopService.StateChanged += DesktopService_StateChanged;
      desktopService.InstanceStateChanged += DesktopService_InstanceStateChanged;
      desktopService.InstanceClosed += DesktopService_InstanceClosed;
    }

    /// <summary>
    /// Unsubscribes from the service, which otherwise keeps a reference to this model through its
    /// handlers and would keep calling it after disposal.
    /// </summary>
    protected override void OnDisposed()
    {
      desktopService.InstanceClosed -= DesktopService_InstanceClosed;
      desktopService.InstanceStateChanged -= DesktopService_InstanceStateChanged;
      desktopService.StateChanged -= DesktopService_StateChanged;
      base.OnDisposed();
    }

    public event EventHandler ClientPhaseChanged;

    public event EventHandler DownloadStateChanged;

    public event EventHandler LoadingDataProgressPercentageChanged;

    public event EventHandler ErrorChanged;

    /// <summary>
    /// Stores the message and instance id that the event filters and phase logic rely on. It starts
    /// the client download if needed, tries to send at once, then shows the dialog and returns its
    /// result. Any exception is shown in a message box, and the method returns false.
    /// </summary>
    public bool? Send(DesktopMessage desktopMessage, Guid instanceId)
    {
      this.desktopMessage = desktopMessage;
      this.instanceId = instanceId;

      try
      {
        // A null client state means this session's desktop id has no reported client state. The
        // download file name gets the encoded configuration. For example, Protocol "https:",
        // Hostname "srv", Port "8443" and one id encode as $https;srv;8443;<id>$.
        if (clientState == null)
        {
          var desktopConfiguration = new DesktopConfiguration()
          {
            Protocol = sessionState.Protocol,
            Hostname = sessionState.Hostname,
            Port = sessionState.Port,
            DesktopIds = new[] { sessionState.DesktopId }
          };
          // download at first time
          var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "wwwroot", "Desktop", "ValreRix.Desktop.exe");
          var query = Owner.Resolve<IDialogService>().StartDownload(this, path, "application/x-msdownload", "ValreRix_Desktop_Integration_" + desktopConfiguration.Encode() + ".exe");
          Url = string.Format("download?query={0}", query);
        }
        // Sends straight away when the client is already connected with the module installed.
        // Otherwise sending waits for DesktopService_StateChanged.
        SendIfReady();

        return Owner.Resolve<IDialogService>().ShowDialog(this);
      }
      catch (System.ComponentModel.Win32Exception e) { Resolve<IDialogService>().ShowMessageBox(e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error); }
      catch (System.IO.IOException e) { Resolve<IDialogService>().ShowMessageBox(e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error); }
      catch (System.UnauthorizedAccessException e) { Resolve<IDialogService>().ShowMessageBox(e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error); }
      catch (Exception e) { Resolve<IDialogService>().ShowMessageBox(e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error); }

      return false;
    }

    [Remote(Fetch = true)]
    public string ModuleDisplayString
    {
      get
      {
        // Returns null before Send has set a message, or when the module name is not in
        // DesktopModuleDescription.All.
        return DesktopModuleDescription.All.FirstOrDefault(dmd => dmd.ModuleName == desktopMessage?.ModuleName)?.DisplayString;
      }
    }

    [Remote(Fetch = true)]
    public string Url { get; set; }

    public enum ClientPhaseEnum
    {
      ClientDownloading,
      ModuleDownloading,
      ModuleStarting,
      InstanceLoadingData,
      InstanceOpening,
      InstanceOpened,
      Error
    }

    /// <summary>
    /// The checks run in priority order. A latched disconnect gives Error, and a missing client
    /// gives ClientDownloading. If the client lacks the module entry, the result is Error. With the
    /// entry present, a null installed version gives ModuleDownloading, and no instance state yet
    /// gives ModuleStarting. An instance error gives Error, and otherwise the instance phase is
    /// mapped. Once a client state exists, desktopMessage must already be set by Send.
    /// </summary>
    [Remote(Fetch = true)]
    public ClientPhaseEnum ClientPhase
    {
      get
      {
        if (disconnectAfterMessageSent) return ClientPhaseEnum.Error;

        if (clientState == null)
        {
          return ClientPhaseEnum.ClientDownloading;
        }
        else if (clientState.ModuleStates.TryGetValue(desktopMessage.ModuleName, out DesktopModuleState desktopModuleState))
        {
          if (desktopModuleState.InstalledVersion == null)
          {
            return ClientPhaseEnum.ModuleDownloading;
          }
          else if (instanceState == null)
          {
            return ClientPhaseEnum.ModuleStarting;
          }
          else if (instanceState.Error != null)
          {
            return ClientPhaseEnum.Error;
          }
          else if (instanceState.Phase == DesktopInstancePhase.DownloadData)
          {
            return ClientPhaseEnum.InstanceLoadingData;
          }
          else if (instanceState.Phase == DesktopInstancePhase.Opening)
          {
            return ClientPhaseEnum.InstanceOpening;
          }
          else if (instanceState.Phase == DesktopInstancePhase.Opened)
          {
            return ClientPhaseEnum.InstanceOpened;
          }
          else
          {
            // Reached only by a DesktopInstancePhase value other than the three handled above, so
            // adding a phase needs a new branch here.
            throw new InvalidOperationException();
          }
        }
        else
        {
          return ClientPhaseEnum.Error;
        }
      }
    }

    [Remote(Fetch = true)]
    public DownloadState DownloadState
    {
      get
      {
        // Download progress is reported only while the module is downloading. In every other phase
        // this returns null.
        if (ClientPhase == ClientPhaseEnum.ModuleDownloading)
        {
          if (clientState != null && clientState.ModuleStates.TryGetValue(desktopMessage.ModuleName, out DesktopModuleState desktopModuleState))
          {
            return desktopModuleState.DownloadState;
          }
        }
        return null;
      }
    }

    [Remote(Fetch = true)]
    public int? LoadingDataProgressPercentage
    {
      get
      {
        return instanceState?.DownloadProgressPercentage;
      }
    }

    [Remote(Fetch = true)]
    public string Error
    {
      get
      {
        // The disconnect text takes precedence over every other error source.
        if (disconnectAfterMessageSent) return "Renvodor Schule Word reagiert nicht.";

        if (ClientPhase == ClientPhaseEnum.ModuleDownloading)
        {
          if (clientState != null && clientState.ModuleStates.TryGetValue(desktopMessage.ModuleName, out DesktopModuleState desktopModuleState))
          {
            return desktopModuleState.DownloadState?.Error;
          }
          else
          {
            return ModuleDisplayString + " steht nicht zur Verfügung.";
          }
        }
        // Outside module download, the error comes from the instance state. It is null when there
        // is no instance state or it holds no error.
        return instanceState?.Error;
      }
    }

    /// <summary>
    /// Ignores changes for other desktop ids. It refreshes the state and retries a pending send,
    /// then raises the change events for the properties that depend on client state.
    /// </summary>
    private void DesktopService_StateChanged(object sender, GuidEventArgs e)
    {
      if (e.Guid == sessionState.DesktopId)
        synchronizationContext.BeginInvoke(() =>
        {
          UpdateClientState();
          SendIfReady();
          ClientPhaseChanged?.Invoke(this, EventArgs.Empty);
          DownloadStateChanged?.Invoke(this, EventArgs.Empty);
          ErrorChanged?.Invoke(this, EventArgs.Empty);
        });
    }

    /// <summary>
    /// Reacts only to this dialog's instance. The refreshed instance state feeds the phase,
    /// progress and error.
    /// </summary>
    private void DesktopService_InstanceStateChanged(object sender, GuidEventArgs e)
    {
      if (e.Guid == instanceId)
        synchronizationContext.BeginInvoke(() =>
        {
          UpdateInstanceState();
          ClientPhaseChanged?.Invoke(this, EventArgs.Empty);
          LoadingDataProgressPercentageChanged?.Invoke(this, EventArgs.Empty);
          ErrorChanged?.Invoke(this, EventArgs.Empty);
        });
    }

    /// <summary>
    /// A true dialog result from the desktop side closes the dialog through OnOk. False or null
    /// closes it through OnCancel.
    /// </summary>
    private void DesktopService_InstanceClosed(object sender, DialogResultEventArgs e)
    {
      if (e.Guid == instanceId)
        synchronizationContext.BeginInvoke(() =>
        {
          if (e.DialogResult == true)
            OnOk();
          else
            OnCancel();
        });
    }

    /// <summary>
    /// GetClientState always returns a client entry, creating one if needed, but the entry's State
    /// stays null until a session is attached and state is set. Null state after a message was sent
    /// therefore means the client dropped.
    /// </summary>
    private void UpdateClientState()
    {
      clientState = desktopService.GetClientState(sessionState.DesktopId);
      if (clientState == null && messageSent)
        // if at least one message has been sent, and client was connected before, but now disconnects
        disconnectAfterMessageSent = true;
    }

    private void UpdateInstanceState()
    {
      instanceState = desktopService.GetInstanceState(instanceId);
    }

    public void SendIfReady()
    {
      // Requires an unsent message, a client state that lists the message's module, and an
      // installed version greater than an empty Version (0.0). A null installed version makes the
      // comparison false.
      if (!messageSent && clientState != null && clientState.ModuleStates.TryGetValue(desktopMessage.ModuleName, out DesktopModuleState desktopModuleState) && desktopModuleState.InstalledVersion > new Version())
      {
        desktopService.Send(sessionState.DesktopId, desktopMessage);
        messageSent = true;
      }
    }
  }

  /// <summary>
  /// Serialized as a whole to JSON when sent, so the Message text, itself JSON in the object
  /// constructor, travels as a string inside that envelope.
  /// </summary>
  public class DesktopMessage
  {
    public DesktopMessage(DesktopModuleDescription moduleDescription, string message)
    {
      ModuleName = moduleDescription.ModuleName;
      // Rejects a null message text. The object constructor instead stores whatever JSON the
      // serializer produces.
      Message = message ?? throw new ArgumentNullException(nameof(message));
    }

    public DesktopMessage(DesktopModuleDescription moduleDescription, object obj)
    {
      ModuleName = moduleDescription.ModuleName;
      Message = JsonConvert.SerializeObject(obj);
    }

    public DesktopMessage()
    { }

    public string ModuleName { get; set; }

    public string Message { get; set; }
  }

  public class DesktopModuleDescription
  {
    public DesktopModuleDescription(string moduleName, string displayString)
    {
      ModuleName = moduleName;
      DisplayString = displayString;
    }

    public string ModuleName { get; }
    public string DisplayString { get; }

    public static readonly DesktopModuleDescription FormularEditor = new DesktopModuleDescription("ValreRix.FormularEditor", "Renvodor Schule Word");

    public static readonly DesktopModuleDescription PdfPrinter = new DesktopModuleDescription("ValreRix.PdfPrinter", "Renvodor PDF Drucker");

    /// <summary>
    /// ModuleDisplayString searches this list by module name, so a module missing from it has no
    /// display text.
    /// </summary>
    public static readonly IEnumerable<DesktopModuleDescription> All = new List<DesktopModuleDescription>()
    {
      FormularEditor,
      PdfPrinter
    };
  }

  /// <summary>
  /// Keeps every desktop id it has ever seen. Sessions attach to and detach from those entries, and
  /// state updates are turned into events that carry the id.
  /// </summary>
  public class DesktopService : IDesktopService
  {
    public DesktopService(ISocketServer server, string webRootPath)
    {
      this.webRootPath = webRootPath;

      server.SessionCreated += (object sender, SocketSessionCreatedEventArgs e) =>
      {
        // The first message of each session is read as a JSON list of desktop ids, and the session
        // is registered under each one.
        IEnumerable<Guid> desktopIds = JsonConvert.DeserializeObject<IEnumerable<Guid>>(e.InitMessage);

        foreach (Guid desktopId in desktopIds)
        {
          Register(e.Session, desktopId);
        }

        // On close, the session is unregistered from the same ids. UnRegister clears an entry only
        // while that session is still the one attached.
        e.Session.Closed += (object sender2, System.ValueEventArgs<SocketSessionCloseReason> e2) =>
        {
          foreach (Guid desktopId in desktopIds)
          {
            UnRegister(e.Session, desktopId);
          }
        };
      };
    }

    private readonly string webRootPath;
    public event EventHandler<GuidEventArgs> StateChanged;
    public event EventHandler<GuidEventArgs> InstanceStateChanged;
    public event EventHandler<DialogResultEventArgs> InstanceClosed;
    /// <summary>
    /// Entries are created on first lookup and are never removed. A disconnect only clears the
    /// session.
    /// </summary>
    private readonly Dictionary<Guid, DesktopClient> clients = new Dictionary<Guid, DesktopClient>();
    private readonly Dictionary<Guid, DesktopInstanceState> instanceStates = new Dictionary<Guid, DesktopInstanceState>();

    /// <summary>
    /// Session and state share one lock, so a reader never sees state from a session that has just
    /// been replaced.
    /// </summary>
    private class DesktopClient
    {
      private DesktopClientState state;
      private ISocketServerSession session;
      public DesktopClient(Guid desktopId)
      {
        DesktopId = desktopId;
      }

      public event EventHandler StateChanged;

      public Guid DesktopId { get; }

      private readonly object sync = new object();

      public ISocketServerSession Session
      {
        get
        {
          lock (sync)
          {
            return session;
          }
        }
        set
        {
          lock (sync)
          {
            // Replacing or clearing an attached session drops the old state and raises
            // StateChanged, so the client must report again. Attaching the first session raises
            // nothing.
            if (session != null && state != null)
            {
              state = null;
              StateChanged?.Invoke(this, EventArgs.Empty);
            }
            session = value;
          }
        }
      }

      public DesktopClientState State
      {
        get
        {
          lock (sync)
          {
            return state;
          }
        }
        set
        {
          lock (sync)
          {
            // State updates are ignored when no session is attached, which keeps a disconnected
            // client's state null.
            if (session != null)
            {
              state = value;
              StateChanged?.Invoke(this, EventArgs.Empty);
            }
          }
        }
      }

      public DesktopModuleState GetModuleState(string moduleName)
      {
        lock (sync)
        {
          // An unknown module gives a new empty state rather than null.
          if (state != null && state.ModuleStates.ContainsKey(moduleName))
            return state.ModuleStates[moduleName];
          else
            return new DesktopModuleState();
        }
      }

      public void SendMessage(DesktopMessage message)
      {
        lock (sync)
        {
          // Messages for a client without a session are dropped without error.
          if (session != null)
            session.Send(JsonConvert.SerializeObject(message));
        }
      }
    }

    public void Send(Guid desktopId, DesktopMessage message)
    {
      // Also creates an entry for an unknown id. The nested lock in GetDesktopClient is fine
      // because Monitor locks are reentrant.
      lock (clients)
      {
        GetDesktopClient(desktopId).SendMessage(message);
      }
    }

    public bool IsRegistered(Guid desktopId)
    {
      // Unlike the other lookups, this check does not create an entry.
      lock (clients)
        return clients.ContainsKey(desktopId) && clients[desktopId].Session != null;
    }

    public void SetState(Guid desktopId, DesktopClientState state)
    {
      GetDesktopClient(desktopId).State = state;
    }

    public DesktopClientState GetClientState(Guid desktopId)
    {
      return GetDesktopClient(desktopId).State;
    }

    public DesktopModuleState GetModuleState(Guid desktopId, string moduleName)
    {
      return GetDesktopClient(desktopId).GetModuleState(moduleName);
    }

    public Version GetDesktopVersion()
    {
      // Reads the product version of the executable under the web root. Constructing the Version
      // throws if that string is not in version format.
      return new Version(FileVersionInfo.GetVersionInfo(Path.Combine(webRootPath, "Desktop", "ValreRix.Desktop.exe")).ProductVersion);
    }

    public Version GetModuleVersion(string moduleName)
    {
      return new Version(FileVersionInfo.GetVersionInfo(Path.Combine(webRootPath, "Desktop", "Modules", moduleName + ".dll")).ProductVersion);
    }

    public DesktopInstanceState GetInstanceState(Guid instanceId)
    {
      lock (instanceStates)
      {
        return instanceStates.TryGetValue(instanceId, out DesktopInstanceState desktopInstanceState) ? desktopInstanceState : null;
      }
    }

    public void SetInstanceState(Guid instanceId, DesktopInstanceState state)
    {
      lock (instanceStates)
      {
        // Inserts or replaces the entry. The event is raised while the lock is held, so handlers
        // should return quickly, as the dialog's handler does by handing work to its context.
        if (instanceStates.ContainsKey(instanceId))
          instanceStates[instanceId] = state;
        else
          instanceStates.Add(instanceId, state);
        InstanceStateChanged?.Invoke(this, new GuidEventArgs(instanceId));
      }
    }

    public void CloseInstance(Guid instanceId, bool? dialogResult)
    {
      lock (instanceStates)
      {
        // Raises InstanceClosed even when the id had no stored state.
        if (instanceStates.ContainsKey(instanceId))
          instanceStates.Remove(instanceId);
        InstanceClosed?.Invoke(this, new DialogResultEventArgs(instanceId, dialogResult));
      }
    }

    /// <summary>
    /// Creates the entry on first request and forwards its StateChanged as the service's
    /// StateChanged with the desktop id.
    /// </summary>
    private DesktopClient GetDesktopClient(Guid desktopId)
    {
      DesktopClient client;
      lock (clients)
      {

        if (!clients.ContainsKey(desktopId))
        {
          client = new DesktopClient(desktopId);

          client.StateChanged += (object sender, EventArgs e) =>
          {
            StateChanged?.Invoke(this, new GuidEventArgs(client.DesktopId));
          };

          clients.Add(desktopId, client);
        }

        return clients[desktopId];
      }
    }

    private void Register(ISocketServerSession session, Guid desktopId)
    {
      lock (clients)
        GetDesktopClient(desktopId).Session = session;
    }

    private void UnRegister(ISocketServerSession session, Guid desktopId)
    {
      lock (clients)
      {
        // Clears the session only if it is still the one being closed. This keeps a newer session
        // for the same id attached.
        if (clients.ContainsKey(desktopId) && clients[desktopId].Session == session)
          clients[desktopId].Session = null;
      }
    }
  }

  public class DialogResultEventArgs : GuidEventArgs
  {
    public DialogResultEventArgs(Guid guid, bool? dialogResult)
      : base(guid)
    {
      DialogResult = dialogResult;
    }

    public bool? DialogResult { get; }
  }

  public class DesktopClientState
  {
    public DesktopClientState()
    { }

    /// <summary>
    /// Keyed by module name, matching DesktopModuleDescription.ModuleName and
    /// DesktopMessage.ModuleName.
    /// </summary>
    public IDictionary<string, DesktopModuleState> ModuleStates { get; set; } = new Dictionary<string, DesktopModuleState>();

    public IEnumerable<Guid> DesktopIds { get; set; }

    public string MachineName { get; set; }
    public string DotNetVersion { get; set; }
    public long? FreeMemory { get; set; }
    public long? UsedMemory { get; set; }
    public DownloadState DownloadState { get; set; }
    public Version RunningVersion { get; set; }
  }

  public class DesktopModuleState
  {
    public DesktopModuleState()
    { }

    public DownloadState DownloadState { get; set; }

    public Version InstalledVersion { get; set; }

    public Version RunningVersion { get; set; }

    public bool HasWindows { get; set; }
  }

  public class DownloadState
  {
    public DownloadState()
    { }

    [Remote(Fetch = true)]
    public int ProgressPercentage { get; set; }

    [Remote(Fetch = true)]
    public bool IsSuccess { get; set; }

    [Remote(Fetch = true)]
    public string Error { get; set; }
  }

  public class DesktopConfiguration
  {
    public DesktopConfiguration()
    { }

    public string Protocol { get; set; }
    public string Hostname { get; set; }
    public string Port { get; set; }
    /// <summary>
    /// Defaults to empty, but Encode calls First(), so at least one id is required before encoding.
    /// </summary>
    public IEnumerable<Guid> DesktopIds { get; set; } = new Guid[0];

    public Uri GetBaseUri()
    {
      return new Uri(Protocol + "://" + Hostname + (string.IsNullOrEmpty(Port) ? string.Empty : ":" + Port));
    }

    public string Encode()
    {
      // Only the first desktop id is encoded, and colons are stripped from Protocol so "https:"
      // becomes "https".
      return string.Format("${0};{1};{2};{3}$", Protocol.Replace(":", ""), Hostname, Port, DesktopIds.First());
    }

    public static DesktopConfiguration Decode(string s)
    {
      // Finds $protocol;host;port;id$ anywhere in the input, such as inside a file name. Protocol
      // must be http or https, the port may be empty, and the GUID may have braces or parentheses
      // and optional hyphens. Output of Encode round-trips through this.
      Match m = new Regex(@"[$](?<protocol>(http)|(https));(?<host>(([a-zA-Z0-9]|[a-zA-Z0-9][\w\-]*[a-zA-Z0-9])\.)*([A-Za-z0-9]|[A-Za-z0-9][\w\-]*[A-Za-z0-9]));(?<port>\d*);(?<desktopId>[{(]?[0-9A-Fa-f]{8}[-]?([0-9A-Fa-f]{4}[-]?){3}[0-9A-Fa-f]{12}[)}]?)[$]").Match(s);
      if (m.Success)
      {
        return new DesktopConfiguration()
        {
          Protocol = m.Groups["protocol"].Value,
          Hostname = m.Groups["host"].Value,
          Port = m.Groups["port"].Value,
          DesktopIds = new[] { new Guid(m.Groups["desktopId"].Value) }
        };
      }
      else
      {

        // Text without a matching segment gives null, not an exception.
        return null;
      }
    }

    public static readonly Version CurrentApiVersion = new Version(18, 10, 0, 0);
  }

  /// <summary>
  /// A non-null Error makes the dialog show the Error phase whatever Phase holds.
  /// </summary>
  public class DesktopInstanceState
  {
    public DesktopInstanceState()
    { }

    public DesktopInstancePhase Phase { get; set; }

    public int? DownloadProgressPercentage { get; set; }

    public string Error { get; set; }
  }
  public enum DesktopInstancePhase
  {
    DownloadData,
    Opening,
    Opened
  }

}
