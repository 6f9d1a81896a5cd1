/*
 * Top-level view model of a session. It registers history, URL, dialog and binary-data services
 * for its descendants, exposes remote commands for the shell, and holds the current
 * WorkflowContextViewModel. Navigation runs BrowseTo, then PerformBrowseTo, then SetWorkflow.
 * SetWorkflow asks the current workflow's Navigating subscribers whether it may be left, then
 * either commits and builds the redirected workflow or rolls back. History is kept elsewhere: this
 * class only raises push, pop, replace, commit and rollback events. Navigation is refused while a
 * dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class TopicViewModel : ViewViewModel, IHistoryService, IHistory, IUrlService
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(TopicViewModel));

		private readonly RenvodorPlatform platform;
		private readonly DialogService dialogService;
		/// <summary>
		/// Bookmark of the workflow that the last SetWorkflowLocal replaced; while it is null,
		/// GetPreviousUrl falls back to the bookmark built from a null URL.
		/// </summary>
		private Bookmark bookmarkPrevious;

		[Remote(Fetch = true)]
		public List<LinkModel> ExtensionLinks { get; } = new List<LinkModel>();

		public TopicViewModel(ViewModel owner, RenvodorPlatform platform)
			: base(owner)
		{
			this.platform = platform;
			dialogService = new DialogService(this);
			// Registered in the constructor so that descendants resolving these types get this
			// topic, its dialog service and a shared BinaryDataService.
			RegisterInstance<IHistoryService>(this);
			RegisterInstance<IUrlService>(this);
			RegisterInstance<IDialogService>(dialogService);
			RegisterInstance(new BinaryDataService());
		}

		[Remote(Fetch = true)]
		public IDialogService DialogService => dialogService;

		[Remote(Fetch = true)]
		public ICommand CommandAboutBox => Store.GetCommand(() => CommandAboutBox, () =>
		{
			var dialog = new AboutBoxViewModel(this);
			dialogService.ShowDialog(dialog);
		});

		[Remote(Fetch = true)]
		public bool CanChangePassword => Resolve<IUserService>().CanChangePassword;

		[Remote(Fetch = true)]
		public ICommand CommandChangePassword => Store.GetCommand(() => CommandChangePassword, () =>
		{
			var dialog = new ChangePasswordDialogModel(this, Resolve<IUserService>());
			var result = dialogService.ShowDialog(dialog);
			// The password is applied only on an explicit true; false or a null result leaves it
			// unchanged.
			if (result == true)
			{
				Resolve<IUserService>().ChangePassword(dialog.PasswordBox.Value);
			}
		});

		[Remote(Fetch = true)]
		public string UserDisplayName
		{
			get
			{
				var displayName = Resolve<IUserService>().DisplayName;
				// Uses the session's user name when the user service returns a null or empty
				// display name.
				return string.IsNullOrEmpty(displayName) ? Resolve<BrowserSessionState>().UserName : displayName;
			}
		}

		public ICommand CommandTeamViewer => Store.GetCommand(() => CommandTeamViewer, () =>
		{
			try
			{
				// Starts an executable from the Sonstiges folder next to the entry assembly.
				// UseShellExecute is off, so the file is started directly as a process.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "Sonstiges", "TeamViewerQS_de.exe")) { UseShellExecute = false });
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				// Only a Win32Exception, for example a missing file, is shown in a message box;
				// other exceptions propagate.
				dialogService.ShowMessageBox(ex.Message, "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
			}
		});

		[Remote(Fetch = true)]
		public ICommand CommandNotfall => Store.GetCommandBrowseTo(() => CommandNotfall, new NewTabCommand("Notfall"));

		[Remote(Fetch = true)]
		public ICommand CommandBrowseHome => Store.GetCommandBrowseTo(() => CommandBrowseHome, new NewTabCommand(new Bookmark(platform, platform.RootWorkflow).ToString(), param => BrowseHome()));

		[Remote(Fetch = true)]
		public ICommand CommandLogout => Store.GetCommand(() => CommandLogout, () =>
		{
			Resolve<IBrowserSessionService>().Logout();
		});

		[Remote(Fetch = true)]
		public string Q { get; set; }

		[Remote(Fetch = true)]
		public ICommand BrowseToSuche => Store.GetCommand(() => BrowseToSuche, () =>
		{
			// A blank or whitespace Q does nothing.
			if (!string.IsNullOrWhiteSpace(Q))
			{
				BrowseTo(GetAbsoluteUrl(new Bookmark(platform, "Suche", new SucheWorkflowArgs { Q = Q }).ToString()));
			}
		});

		[Remote(Fetch = true)]
		public WorkflowContextViewModel Workflow
		{
			get => Store.Get(() => Workflow);
			set => Store.Set(() => Workflow, value);
		}

		public string GetAbsoluteUrl(string url)
		{
			// Identity mapping: URLs are passed through unchanged, so the relative and absolute
			// forms are the same here.
			return url;
		}

		public string GetAbsoluteUrl(System.Type typeWorkflow, IWorkflowArgs args)
		{
			return GetAbsoluteUrl(new Bookmark(platform, typeWorkflow, args).ToString());
		}

		public string GetPreviousUrl()
		{
			if (bookmarkPrevious != null) return bookmarkPrevious.ToString();
			// Without a previous workflow this is the bookmark for a null URL, the same target
			// BrowseHome navigates to.
			return Bookmark.FromUrl(platform, null).ToString();
		}

		public void BrowseTo(string url)
		{
			var entry = new HistoryEntry(url);
			// The push is raised before navigating; if the move is vetoed or a dialog is open, a
			// rollback follows so listeners can undo the push.
			HistoryPushRequested.InvokeSafe(this, new ValueEventArgs<HistoryEntry>(entry));
			PerformBrowseTo(entry);
		}

		public void BrowseHome()
		{
			BrowseTo(Bookmark.FromUrl(platform, null).ToString());
		}

		public void BrowseBack()
		{
			// Does not navigate by itself; only HistoryPopRequested listeners act on it.
			HistoryPopRequested.InvokeSafe(this);
		}

		/// <summary>
		/// With no current workflow, the change commits at once. Otherwise Workflow.Navigate runs
		/// the veto check, and its callback either commits or raises rollback. After a commit where
		/// instantiated is true, no new workflow is built here.
		/// </summary>
		private void SetWorkflow(string url, bool pushHistory)
		{
			var bookmark = Bookmark.FromUrl(platform, url);
			if (Workflow == null)
			{
				HistoryCommitRequested.InvokeSafe(this);
				SetWorkflowLocal(bookmark, pushHistory);
			}
			else
			{
				Workflow.Navigate(bookmark, false, (cancel, instantiated) =>
				{
					if (!cancel)
					{
						HistoryCommitRequested.InvokeSafe(this);
						if (!instantiated) SetWorkflowLocal(bookmark, pushHistory);
					}
					else HistoryRollbackRequested.InvokeSafe(this);
				});
			}
		}

		/// <summary>
		/// Order matters. The previous bookmark is saved before disposal, and the history entry is
		/// replaced with the redirected URL, so the shown URL matches what actually opens. The old
		/// workflow is disposed before its successor is built. The URL is stored in log4net's
		/// thread context, so later log lines on this thread carry it.
		/// </summary>
		private void SetWorkflowLocal(Bookmark bookmark, bool pushHistory)
		{
			if (Workflow != null) bookmarkPrevious = Workflow.Bookmark;
			var result = platform.Redirector.Redirect(this, bookmark);
			HistoryReplaceRequested.InvokeSafe(this, new ValueEventArgs<HistoryEntry>(new HistoryEntry(result.ToString())));
			Workflow?.Dispose();
			log4net.ThreadContext.Properties["Url"] = result.ToString();
			log.Info($"Navigating to Url {result}");
			Workflow = new WorkflowContextViewModel(this, this, this, this, result);
			// Each new workflow context gets its own IGraphEdges, built over that context.
			Workflow.RegisterInstance<IGraphEdges>(new BackGraphEdges(Workflow));
		}

		public event EventHandler<ValueEventArgs<HistoryEntry>> HistoryReplaceRequested;
		public event EventHandler<ValueEventArgs<HistoryEntry>> HistoryPushRequested;
		public event EventHandler HistoryPopRequested;
		public event EventHandler HistoryCommitRequested;
		public event EventHandler HistoryRollbackRequested;

		bool IHistory.IsDirty
		{
			get
			{
				if (Workflow != null)
				{
					var isDirty = false;
					// Check-only navigation with a null bookmark reports whether a Navigating
					// handler would cancel the move.
					Workflow.Navigate(null, true, (cancel, instantiated) =>
					{
						isDirty = cancel;
					});

					// isDirty is read as soon as Navigate returns, so only a callback that has run
					// by then affects the result.
					return isDirty;
				}

				return false;
			}
		}

		public void PerformBrowseTo(HistoryEntry entry)
		{
			// A DialogDepth of 0 means no dialog is open; otherwise the navigation is refused and
			// rolled back, leaving the current workflow in place.
			if (dialogService.DialogDepth == 0)
			{
				SetWorkflow(entry.Url, false);
			}
			else
			{
				HistoryRollbackRequested.InvokeSafe(this);
			}
		}
	}
}
