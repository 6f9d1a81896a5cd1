/*
 * Contract exposing events that request a dialog, a message box, or the start of a download
 * identified by a Guid.
 */
using System;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.Remoting
{
	public interface IDialogController
	{
		event EventHandler<ShowDialogEventArgs> ShowDialogRequested;
		event EventHandler<ShowMessageBoxEventArgs> ShowMessageBoxRequested;
		event EventHandler<ValueEventArgs<Guid>> DownloadStartRequested;
	}
}
