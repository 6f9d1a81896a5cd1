/*
 * Workflow arguments that carry a document name and whether the document is a system document.
 */
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
	public class DokumentenWorkflowArgs : IWorkflowArgs
	{
		public string Name { get; set; }

		public bool IsSystem { get; set; }
	}
}
