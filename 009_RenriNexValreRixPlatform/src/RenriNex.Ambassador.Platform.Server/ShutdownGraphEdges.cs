/*
 * Graph edge that answers a next-page request by shutting down the navigation service instead of
 * moving on.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class ShutdownGraphEdges : ViewViewModel, IGraphEdges
	{
		public ShutdownGraphEdges(ViewModel owner)
			: base(owner)
		{ }

		public void BrowseNextPage(IWorkflowArgs args = null)
		{
			Resolve<INavigationService>().Shutdown();
		}
	}
}
