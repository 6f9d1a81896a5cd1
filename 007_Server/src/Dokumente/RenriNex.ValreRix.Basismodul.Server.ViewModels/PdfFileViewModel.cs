/*
 * Wraps a PdfFile model and exposes one remote link, labelled with the file name, that reads the
 * file from disk and shows it in a PDF viewer dialog.
 */
using System.IO;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(PdfFile))]
	public class PdfFileViewModel : ModelViewModel
	{
		private readonly PdfFile file;

		public PdfFileViewModel(ViewModel owner, PdfFile file)
			: base(owner, file)
		{
			this.file = file;
		}

		// Kommandos

		[Remote(Fetch = true)]
		public LinkModel LinkExecute => this.Store.GetConst(() => this.LinkExecute, () => new LinkModel(this, this.file.Name, () =>
		{
			// The whole file is read into memory each time the link runs.
			var dialog = new PdfViewerViewModel(this, File.ReadAllBytes(this.file.Path), ".pdf", this.file.Name);
			this.Resolve<IDialogService>().ShowDialog(dialog);
		}));
	}
}
