/*
 * Gives handlers the dialog to show and takes their answer back in DialogResult, which
 * DialogService.ShowDialog reads after raising the event.
 */
using System;

namespace RenriNex.ValreRix.Platform
{
	public class ShowDialogEventArgs : EventArgs
	{
		private readonly IDialogModel dialog;

		public ShowDialogEventArgs(IDialogModel dialog)
		{
			this.dialog = dialog;
		}

		public IDialogModel Dialog
		{
			get { return this.dialog; }
		}

		public bool? DialogResult { get; set; }
	}
}
