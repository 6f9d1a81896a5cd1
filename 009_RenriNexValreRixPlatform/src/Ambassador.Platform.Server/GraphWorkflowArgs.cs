/*
 * Workflow args that carry a graph's current node as a bookmark string.
 */
namespace RenriNex.ValreRix.Platform
{
	public class GraphWorkflowArgs : IWorkflowArgs
	{
		public string Node { get; set; }
	}
}
