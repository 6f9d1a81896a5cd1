/*
 * Internal dialog with a single file-name text box, created on first access and kept in the Store.
 */
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Platform
{
	class DownloadDialogModel : DialogModel
	{
		internal DownloadDialogModel(ViewModel owner)
			: base(owner)
		{ }

		#region ViewModel

		public StringTextBoxModel TextBoxFileName
		{
			get { return Store.GetConst(() => TextBoxFileName, () => new StringTextBoxModel(this)); }
		}

        #endregion
    }
}
