/*
 * Open-file dialog that adds a settable IOpenFileContent to the common file dialog properties.
 */
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
	public class OpenFileDialogModel : FileDialogModel
	{
		public OpenFileDialogModel(ViewModel owner) : base(owner)
		{ }

        public IOpenFileContent Content { get; set; }
    }
}
