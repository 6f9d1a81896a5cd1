/*
 * Workflow arguments carrying the string Q, which TopicViewModel.BrowseToSuche fills from its own
 * Q.
 */
namespace RenriNex.ValreRix.Platform
{
	public class SucheWorkflowArgs : IWorkflowArgs
	{
		public string Q { get; set; }
	}
}
