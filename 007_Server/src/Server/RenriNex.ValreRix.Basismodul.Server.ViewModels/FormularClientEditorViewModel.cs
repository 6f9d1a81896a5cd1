/*
 * Drives a remote view that opens the formular editor in a desktop client application and reports
 * how far it has got. The constructor does one of two things: it sends the user back if the
 * recipient selection is empty, or it builds a serialized editor request. If no desktop client is
 * connected yet, it also offers a client download link. Service events are filtered by this
 * session's desktop id and by the window id generated here, then posted to the captured
 * synchronization context. There they refresh the cached client and window states, send the
 * request once the editor module is installed, and raise the change events behind the fetched
 * properties. ClientPhase combines both states into one phase, and DownloadState and Error build
 * on it.
 */
using RenriNex.Ambassador.Platform;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	public class FormularClientEditorViewModel
		: ViewViewModel
	{
		/// <summary>
		/// The request is built once in the constructor and sent at most once by SendIfReady. It
		/// stays null if the recipient check sends the user back or an exception occurs before it
		/// is assigned.
		/// </summary>
		private readonly DesktopMessage desktopMessage;
		private readonly IDesktopService desktopService;
		private readonly IFormularService formularService;
		private readonly BrowserSessionState sessionState;
		private readonly SynchronizationContext synchronizationContext;
		/// <summary>
		/// Generated per instance and passed to the desktop editor inside the request. It is also
		/// used to pick out this view's window events and window state from formularService.
		/// </summary>
		private readonly Guid windowId = Guid.NewGuid();
		private DesktopClientState clientState;
		private FormularClientEditorWindowState windowState;
		/// <summary>
		/// messageSent prevents a second send. disconnectAfterMessageSent is set when the client
		/// state disappears after sending and is never cleared here, so ClientPhase stays at Error
		/// from then on.
		/// </summary>
		private bool messageSent;
		private bool disconnectAfterMessageSent;

		public
		FormularClientEditorViewModel(ViewModel owner, IDesktopService desktopService, IFormularService formularService, BrowserSessionState sessionState)
			: base(owner)
		{
			this.desktopService = desktopService;
			this.formularService = formularService;
			this.sessionState = sessionState;
			// Captured on the constructing thread so the service event handlers can post their
			// updates back to this context instead of running on the thread that raised the event.
			synchronizationContext = SynchronizationContext.Current;

			// Both states are read before the checks below, so the download decision and the first
			// send attempt see the current client and window.
			UpdateClientState();
			UpdateWindowState();

			desktopService.StateChanged += DesktopService_StateChanged;
			formularService.WindowStateChanged += FormularService_WindowStateChanged;
			formularService.WindowClosed += FormularService_WindowClosed;

			try
			{
				// A registered filter that yields no ids means no recipient was chosen: show a
				// hint and navigate back without building a request. Without a registered filter,
				// EmpfängerIds stays null and IsNeuÄndern becomes true.
				if (IsRegistered<FormularFilter>()
					&& Resolve<FormularFilter>().GetIds().Count() == 0)
				{
					Resolve<IDialogService>().ShowMessageBox("Bitte wählen Sie mindestens einen Empfänger aus.",
						"Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					Resolve<INavigationService>().BrowseBack();
				}
				else
				{
					// No desktop client is connected for this session's desktop id, so the client
					// executable is offered for download. Its file name carries the encoded
					// protocol, host, port and desktop id of this session.
					if (clientState == null)
					{
						DesktopConfiguration desktopConfiguration = new DesktopConfiguration()
						{
							Protocol = sessionState.Protocol,
							Hostname = sessionState.Hostname,
							Port = sessionState.Port,
							DesktopIds = new[] { sessionState.DesktopId },
						};

						String path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "wwwroot", "Desktop", "ValreRix.Desktop.exe");
						Guid downloadId = Resolve<IDialogService>().StartDownload(this, path,
							"application/x-msdownload", "ValreRix_Desktop_Integration_" + desktopConfiguration.Encode() + ".exe");

						// Url points at the download endpoint with the id returned by
						// StartDownload. It stays null when a client is already connected.
						Url = String.Format("download?query={0}", downloadId);
					}

					FormularId formularId = Resolve<FormularId>();
					// Recipient ids are joined with semicolons, e.g. ids 12 and 7 become "12;7".
					// This is the format that FormularLehrerBewegungFilter's constructor splits
					// again.
					FormularClientEditorArgs args = new FormularClientEditorArgs()
					{
						Definition = Resolve<FormularEditorWorkflowArgs>().Definition,
						Name = Resolve<FormularEditorWorkflowArgs>().Name,
						NewName = Resolve<FormularEditorWorkflowArgs>().NewName,
						IsSystem = formularId.IsSystem,
						ImportGuid = null,
						ImportPath = null,
						KlassePartition = null,
						EmpfängerIds = IsRegistered<FormularFilter>() ? String.Join(";", Resolve<FormularFilter>().GetIds()) : null,
						MandantId = Resolve<BasisItemContext>().MandantId,
						IsNeuÄndern = !IsRegistered<FormularFilter>(),
						Token = AppToken.Guid,
						WindowId = windowId,
					};

					desktopMessage = new DesktopMessage(DesktopModuleDescription.FormularEditor,
						Newtonsoft.Json.JsonConvert.SerializeObject(args));
					// Sends immediately if the module is already installed. Otherwise
					// DesktopService_StateChanged retries after each client state change.
					SendIfReady();
				}
			}
			catch (System.ComponentModel.Win32Exception exception)
			{
				// Any exception while preparing the download or the request is shown in an error
				// message box. The view stays open with whatever state was reached.
				Resolve<IDialogService>().ShowMessageBox(exception.Message,
				"Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			catch (IOException exception)
			{
				Resolve<IDialogService>().ShowMessageBox(exception.Message,
				"Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			catch (UnauthorizedAccessException exception)
			{
				Resolve<IDialogService>().ShowMessageBox(exception.Message,
				"Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			catch (Exception exception)
			{
				Resolve<IDialogService>().ShowMessageBox(exception.Message,
				"Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		protected override void OnDisposed()
		{
			// Unsubscribing removes this view model from the services' event lists. Without it, a
			// disposed view would keep receiving events and posting updates.
			formularService.WindowClosed -= FormularService_WindowClosed;
			formularService.WindowStateChanged -= FormularService_WindowStateChanged;
			desktopService.StateChanged -= DesktopService_StateChanged;
			base.OnDisposed();
		}

		public event EventHandler ClientPhaseChanged;
		public event EventHandler DownloadStateChanged;
		public event EventHandler LoadingDataProgressPercentageChanged;
		public event EventHandler ErrorChanged;

		[Remote(Fetch = true)]
		public string Url { get; }

		[Remote(Fetch = true)]
		public ClientPhaseEnum ClientPhase
		{
			// Checks run in this order: client lost after sending, no client, module entry
			// missing, module not installed, no window state, window error, then the window phase.
			// E.g. a connected client whose module has an InstalledVersion but no window state yet
			// yields ModuleStarting. A window phase outside the three handled values throws
			// InvalidOperationException.
			get
			{
				if (disconnectAfterMessageSent)
					return ClientPhaseEnum.Error;

				if (clientState == null)
					return ClientPhaseEnum.ClientDownloading;

				if (clientState.ModuleStates.TryGetValue(Ambassador.Platform.DesktopModuleDescription.FormularEditor.ModuleName, out DesktopModuleState moduleState))
				{
					if (moduleState.InstalledVersion == null)
						return ClientPhaseEnum.ModuleDownloading;
					else if (windowState == null)
						return ClientPhaseEnum.ModuleStarting;
					else if (windowState.Error != null)
						return ClientPhaseEnum.Error;
					else
						switch (windowState.Phase)
						{
							case FormularClientEditorWindowPhase.LoadingData:
								return ClientPhaseEnum.FormularEditorLoadingData;

							case FormularClientEditorWindowPhase.Opening:
								return ClientPhaseEnum.FormularEditorOpening;

							case FormularClientEditorWindowPhase.Opened:
								return ClientPhaseEnum.FormularEditorOpened;

							default: throw new InvalidOperationException();
						}
				}
				else
					return ClientPhaseEnum.Error;
			}
		}

		[Remote(Fetch = true)]
		public DownloadState DownloadState
		{
			get
			{
				// Download details are exposed only while the module is downloading; in every
				// other phase the result is null.
				if (ClientPhase == ClientPhaseEnum.ModuleDownloading && clientState != null
					&& clientState.ModuleStates.TryGetValue(DesktopModuleDescription.FormularEditor.ModuleName, out DesktopModuleState moduleState))
				{
					return moduleState.DownloadState;
				}
				else
					return null;
			}
		}

		[Remote(Fetch = true)]
		public int? LoadingDataProgressPercentage
		{
			// Null until the editor window has reported a state.
			get => windowState?.DownloadProgressPercentage;
		}

		[Remote(Fetch = true)]
		public string Error
		{
			get
			{
				// Precedence: the lost-connection message first, then the module's download error
				// while downloading, otherwise the window's error, which may be null.
				if (disconnectAfterMessageSent)
					return "ValreRix Word reagiert nicht.";
				else if (ClientPhase == ClientPhaseEnum.ModuleDownloading && clientState != null)
				{
					if (clientState.ModuleStates.TryGetValue(DesktopModuleDescription.FormularEditor.ModuleName, out DesktopModuleState moduleState))
						return moduleState.DownloadState?.Error;
					else
						return "ValreRix Word wurde steht nicht zur Verfügung.";
				}
				else
					return windowState?.Error;
			}
		}

		[Remote(Fetch = true)]
		public ICommand CommandBrowseBack => Store.GetCommand(() => CommandBrowseBack, () =>
		{
			Resolve<INavigationService>().BrowseBack();
		});

		[Remote(Fetch = true)]
		public ICommand CommandClose => Store.GetCommand(() => CommandClose, () =>
		{
			Resolve<INavigationService>().Shutdown();
		});

		private void DesktopService_StateChanged(object sender, GuidEventArgs e)
		{
			// Only changes for this session's desktop are handled. The client state must be
			// refreshed before SendIfReady, which reads it, and before the change events make the
			// view fetch again.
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

		private void FormularService_WindowStateChanged(object sender, GuidEventArgs e)
		{
			// Only this view's window is handled; refreshing windowState first lets the fetched
			// ClientPhase, progress and Error reflect the new state.
			if (e.Guid == windowId)
				synchronizationContext.BeginInvoke(() =>
				{
					UpdateWindowState();
					ClientPhaseChanged?.Invoke(this, EventArgs.Empty);
					LoadingDataProgressPercentageChanged?.Invoke(this, EventArgs.Empty);
					ErrorChanged?.Invoke(this, EventArgs.Empty);
				});
		}

		private void FormularService_WindowClosed(object sender, GuidEventArgs e)
		{
			// When the editor window on the desktop closes, this navigation is shut down too.
			if (e.Guid == windowId)
				synchronizationContext.BeginInvoke(() =>
				{
					Resolve<INavigationService>().Shutdown();
				});
		}

		private void UpdateClientState()
		{
			// A null result after the message was sent counts as the client dropping away. Before
			// sending, null only means the client is not connected yet.
			clientState = desktopService.GetClientState(sessionState.DesktopId);
			if (clientState == null && messageSent)
				disconnectAfterMessageSent = true;
		}

		private void UpdateWindowState()
		{
			windowState = formularService.GetWindowState(windowId);
		}

		private void SendIfReady()
		{
			// Sends only once, and only when the client reports the editor module with an
			// installed version above 0.0. A null or 0.0 version fails the comparison, so the
			// request waits for a later client state change.
			if (!messageSent
				&& clientState != null
				&& clientState.ModuleStates.TryGetValue(Ambassador.Platform.DesktopModuleDescription.FormularEditor.ModuleName, out DesktopModuleState moduleState)
				&& moduleState.InstalledVersion > new Version())
			{
				desktopService.Send(sessionState.DesktopId, desktopMessage);
				messageSent = true;
			}
		}

		/// <summary>
		/// Phases shown by the view. Error covers a lost connection, a missing module entry and
		/// window errors.
		/// </summary>
		public enum ClientPhaseEnum
		{
			ClientDownloading,
			ModuleDownloading,
			ModuleStarting,
			FormularEditorLoadingData,
			FormularEditorOpening,
			FormularEditorOpened,
			Error
		}
	}
}
