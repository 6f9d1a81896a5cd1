/*
 * Workflow arguments that carry a single settable Target string.
 */
namespace RenriNex.ValreRix.Platform
{
	public class RedirectionArgs : IWorkflowArgs
	{
		public string Target {get; set;}
	}
}
