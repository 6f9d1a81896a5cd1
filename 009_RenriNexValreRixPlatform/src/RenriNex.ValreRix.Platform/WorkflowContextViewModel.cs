/*
 * Hosts one workflow opened from a bookmark and acts as that workflow's INavigationService. The
 * constructor registers itself and the bookmark, then shows a loading placeholder. In a delayed
 * step, it registers each argument value from the bookmark and sets the resolved TypeToInstantiate
 * as its content. Browse requests are forwarded to the history service, so they push history.
 * Navigate lets Navigating subscribers veto leaving this workflow.
 */
using System;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class WorkflowContextViewModel : ContentViewModel, INavigationService
	{
		private readonly IHistoryService historyService;
		private readonly IUrlService urlService;
		private readonly IUrlService parentUrlService;
		private readonly Bookmark bookmark;

		public WorkflowContextViewModel(ViewModel owner, IHistoryService historyService, IUrlService urlService, IUrlService parentUrlService, Bookmark bookmark)
			:base(owner)
		{
			this.historyService = historyService;
			this.urlService = urlService;
			this.parentUrlService = parentUrlService;
			this.bookmark = bookmark;
			RegisterInstance<INavigationService>(this);
			RegisterInstance(bookmark);
			Content = new WaitControlModel(this, $"{WorkflowDisplayName} wird geladen");

			Delay(() =>
			{
				foreach(var type in bookmark.Description.TypeArgs)
				{
					// Registered before the resolution below; TypeArgs are the IWorkflowArgs
					// constructor parameter types collected by WorkflowAttribute.GetArgsType.
					RegisterInstance(type, bookmark.GetArgs(type));
				}
				Content = (ViewModel)Resolve(bookmark.Description.TypeToInstantiate);
			});
		}

		public event EventHandler<BookmarkCancelEventArgs> Navigating;

		public IUrlService UrlService => urlService;
		public Bookmark Bookmark => bookmark;
		public string WorkflowDisplayName => bookmark.Description.DisplayName;

		public void BrowseTo(Type typeWorkflow, IWorkflowArgs args = null)
		{
			// The URL is built through the URL service and then opened through history, so a
			// history entry is pushed.
			historyService.BrowseTo(urlService.GetAbsoluteUrl(typeWorkflow, args));
		}

		public void BrowseTo<T>(IWorkflowArgs args = null)
		{
			BrowseTo(typeof(T), args);
		}

		public void BrowseTo(string url)
		{
			historyService.BrowseTo(url);
		}

		public void BrowseBack()
		{
			historyService.BrowseBack();
		}

		public void Shutdown()
		{
			// Leaves by browsing to the parent's previous URL; TopicViewModel returns the last
			// replaced workflow's bookmark or, if there is none, the bookmark for a null URL.
			historyService.BrowseTo(parentUrlService.GetPreviousUrl());
		}

		public void Navigate(Bookmark bookmark, bool checkOnly, Action<bool, bool> action)
		{
			// checkOnly together with the action's cancel and instantiated flags drives
			// TopicViewModel's commit, rollback and dirty check.
			BookmarkCancelEventHandlerHelper.Navigate(Navigating, bookmark, checkOnly, action);
		}
	}
}
