/*
 * Graph edge that moves to the fixed node type T, passing the given args along.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class NextGraphEdges<T> : ViewViewModel, IGraphEdges
	{
		public NextGraphEdges(ViewModel owner) : base(owner) { }

		public void BrowseNextPage(IWorkflowArgs args = null)
		{
			Resolve<INavigationService>().BrowseTo<T>(args);
		}
	}
}
