/*
 * Contract for moving on to the next page, optionally with workflow arguments.
 */
namespace RenriNex.ValreRix.Platform
{
	public interface IGraphEdges
	{
		void BrowseNextPage(IWorkflowArgs args = null);
	}
}
