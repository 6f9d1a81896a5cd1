/*
 * Contract for showing dialogs and message boxes, with parameters and results from WPF's
 * MessageBox types. It also starts downloads from a file path or a byte array, and each download
 * returns a Guid.
 */
using System.Windows;

namespace RenriNex.ValreRix.Platform
{
	public interface IDialogService
	{
		bool? ShowDialog(DialogModel dialog);
		MessageBoxResult ShowMessageBox(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None);

		System.Guid StartDownload(System.DisposableObject owner, string path, string contentType, string fileName = null);
		System.Guid StartDownload(System.DisposableObject owner, byte[] data, string contentType, string fileName = null);
	}
}
