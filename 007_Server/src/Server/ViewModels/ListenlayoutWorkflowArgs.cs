/*
 * Adds two free strings, Ordner and KlassePartition, to the document workflow arguments.
 */
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
	public class ListenlayoutWorkflowArgs : DokumentenWorkflowArgs
	{
		public string Ordner { get; set; }
		public string KlassePartition { get; set; }
	}
}
