/*
 * Server side of dialogs. It raises events that a listener handles to show dialogs or message
 * boxes or to start a download, and handlers return results by writing into the event args.
 * dialogDepth counts the dialogs and message boxes that are open, so nested calls raise it
 * further.
 */
using System;
using System.Windows;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using RenriNex;
using RenriNex.Remoting;

namespace RenriNex.ValreRix.Platform
{
	public class DialogService : IDialogService, IDialogController
	{
		private readonly ViewModel owner;

		private int dialogDepth;

		public DialogService(ViewModel owner)
		{
			this.owner = owner;
		}

		#region IDialogController Members

		public event EventHandler<ShowDialogEventArgs> ShowDialogRequested;
		public event EventHandler<ShowMessageBoxEventArgs> ShowMessageBoxRequested;
		public event EventHandler<ValueEventArgs<Guid>> DownloadStartRequested;

		#endregion

		#region IDialogService Members

		public int DialogDepth
		{
			get { return dialogDepth; }
		}

		/// <summary>
		/// The result is whatever the handlers wrote into e.DialogResult by the time the event call
		/// returns.
		/// </summary>
		public bool? ShowDialog(DialogModel dialog)
        {
            var e = new ShowDialogEventArgs(dialog);

            dialogDepth++;

            try
            {
                ShowDialogRequested.InvokeSafe(this, e);

                return e.DialogResult;
            }
            catch (Exception)
            {
                // On failure the dialog is marked cancelled before the exception is rethrown, so
                // its own DialogResult does not stay unset.
                dialog.DialogResult = false;
                throw;
            }
            finally
            {
                // The finally block lowers the depth even when a handler throws.
                dialogDepth--;
            }
        }

		public MessageBoxResult ShowMessageBox(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None)
		{
			var e = new ShowMessageBoxEventArgs(messageBoxText, caption, button, icon, defaultResult, options);

			dialogDepth++;

			ShowMessageBoxRequested.InvokeSafe(this, e);

			dialogDepth--;

			return e.Result;
		}

		public Guid StartDownload(DisposableObject owner, string path, string contentType, string fileName = null)
		{
			return StartDownload(new BinaryData(owner, path, contentType, fileName));
		}

		public Guid StartDownload(DisposableObject owner, byte[] data, string contentType, string fileName = null)
		{
			return StartDownload(new BinaryData(owner, data, contentType, fileName));
		}

		/// <summary>
		/// The data is stored in DownloadService until the BinaryData's Owner is disposed.
		/// Listeners get only the guid, which they use to fetch the content.
		/// </summary>
		private Guid StartDownload(BinaryData item)
		{
			Guid guid = owner.Resolve<DownloadService>().Register(item);

			DownloadStartRequested.InvokeSafe(this, new ValueEventArgs<Guid>(guid));

			return guid;
		}

		#endregion
	}
}
