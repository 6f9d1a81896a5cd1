/*
 * Save-file dialog that adds a settable ISaveFileContent to the common file dialog properties.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class SaveFileDialogModel : FileDialogModel
	{
		public SaveFileDialogModel(ViewModel owner) : base(owner)
		{ }

		public ISaveFileContent Content { get; set; }
	}
}
