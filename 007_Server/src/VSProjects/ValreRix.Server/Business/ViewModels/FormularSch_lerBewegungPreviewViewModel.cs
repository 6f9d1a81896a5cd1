/*
 * Builds the print preview for the current form. It loads the "Briefbogen" template and gets the
 * fields that form and template use from the rich editor layer. It then fetches the filter's
 * records for those fields and registers them as IPrintViewSource before creating the preview.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using RenriNex.Entities;
	using RenriNex.ViewModels;

	public class FormularPrintPreviewViewModel : ContentViewModel<PrintPreviewViewModel>
	{
		public FormularPrintPreviewViewModel(ViewModel owner)
			: base(owner)
		{
			var filter = this.Resolve<FormularFilter>();

			var storageService = new FormularStorageService(this, this.Resolve<ItemPersistenceService<BasisItemContext>>(), this.Resolve<FileSystemService>(), FormularDefinition.GetDefinition("Schule").Ordner);
			// The database copy of "Briefbogen" is used when it exists; otherwise the system
			// template of the same name is loaded.
			var sourceFormularId = new FormularId(isSystem: !((IDokumentStorage)storageService.DBStorage).Exists("Briefbogen"), name: "Briefbogen");
			var sourceFormular = storageService.Load(sourceFormularId);

			var formular = this.Resolve<Formular>();
			var fields = RichEditorAbstractionLayer.Instance.GetFields(formular, sourceFormular);
			var printViewSource = new FormularPrintViewSource(formular, sourceFormular, this.Resolve<BasisItemContext>(), filter.GetItemsSource(fields));
			this.RegisterInstance<IPrintViewSource>(printViewSource);

			this.Content = new PrintPreviewViewModel(this);
		}

	}
}
