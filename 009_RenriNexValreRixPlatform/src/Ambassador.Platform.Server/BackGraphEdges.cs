/*
 * Graph edge that answers a request for the next page by going back one step in the owner's
 * navigation, ignoring the args.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class BackGraphEdges : IGraphEdges
	{
		private readonly ViewModel owner;

		public BackGraphEdges(ViewModel owner)
		{
			this.owner = owner;
		}

		public void BrowseNextPage(IWorkflowArgs args = null)
		{
			owner.Resolve<INavigationService>().BrowseBack();
		}
	}
}
