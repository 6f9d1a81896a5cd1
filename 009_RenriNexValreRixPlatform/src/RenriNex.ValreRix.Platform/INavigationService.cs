/*
 * Navigation contract given to workflows: browse by type or URL, go back, shut down, and veto
 * through Navigating.
 */
using System;

namespace RenriNex.ValreRix.Platform
{
	public interface INavigationService
	{
		event EventHandler<BookmarkCancelEventArgs> Navigating;

		string WorkflowDisplayName { get; }
		IUrlService UrlService { get; }
		void BrowseTo(Type type, IWorkflowArgs args = null);
		void BrowseTo(string url);
		void BrowseBack();
		void Shutdown();
	}
}
