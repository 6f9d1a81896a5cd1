namespace RenriNex.ValreRix.Platform
{
	/// <summary>
	/// Argumente eines Workflows (werden in der Url des Bookmarks übertragen)
	/// </summary>
	public interface IWorkflowArgs
	{
	}
}
