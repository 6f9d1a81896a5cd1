/*
 * Builds the form selection view for one form definition. It shows system forms and database forms
 * as separate sections, plus a folder of PDFs, and offers commands to create or import a form. One
 * args object carries the definition and, once a document is chosen, its name and system flag into
 * the editor or print workflow. A storage service created for the definition's folder backs the
 * two sections, export and import. A DokumentLauncher holding the open, print and export actions
 * is registered as an instance.
 */
using RenriNex.Entities;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class FormularAuswahlCoreViewModel : ViewViewModel
	{
		private readonly FormularEditorWorkflowArgs args;
		private readonly FormularStorageService storageService;

		public FormularAuswahlCoreViewModel(ViewModel owner, string definition, FormularEditorWorkflowArgs args = null)
			: base(owner)
		{
			// A new args object is created when none is passed. The definition is always written
			// into it, replacing any value already set.
			if (args == null)
				args = new FormularEditorWorkflowArgs();
			this.args = args;
			args.Definition = definition;

			this.storageService = new FormularStorageService(this, this.Resolve<ItemPersistenceService<BasisItemContext>>(), this.Resolve<FileSystemService>(), FormularDefinition.GetDefinition(definition).Ordner);

			this.RegisterInstance(new DokumentLauncher(
				dokumentInfo =>
				{
					// Open Document
					args.Name = dokumentInfo.Name;
					// The same args instance is changed on each launch, so Name and IsSystem of
					// the last chosen document stay set.
					args.IsSystem = dokumentInfo.Storage.IsSystem;
					this.Resolve<INavigationService>().BrowseTo<FormularEditorWorkflow>(args);
				},
				dokumentInfo =>
				{
					// Print
					args.Name = dokumentInfo.Name;
					args.IsSystem = dokumentInfo.Storage.IsSystem;
					this.Resolve<INavigationService>().BrowseTo<FormularPrintDirectWorkflow>(args);
				},
				dokumentInfo =>
				{
					// Export (fsdoc)
					var dialog = new SaveFileDialogModel(this)
					{
						ContentType = "application/zip",
						FileName = dokumentInfo.Name + ".fsdoc"
					};
					var result = this.Resolve<IDialogService>().ShowDialog(dialog);
					if (result == true)
					{
						// The form is loaded only after the user confirms the save dialog. It is
						// then packed into bytes and written to the chosen target.
						var fd = this.storageService.Load(new FormularId(dokumentInfo.Storage.IsSystem, dokumentInfo.Name));
						var bytes = FormularFileStorage.SaveToBytes(fd);
						dialog.Content.WriteAllBytes(bytes);
					}
				},

				"Formular bearbeiten"));
		}

		[Remote(Fetch = true)]
		public ViewModel FormularSectionVorgegebene => this.Store.GetViewModel(() => this.FormularSectionVorgegebene, () => this.storageService.FileStorage);

		[Remote(Fetch = true)]
		public FolderViewModel Pdfs => this.Store.GetConst(() => this.Pdfs, () => new FolderViewModel(this, new Folder(Path.Combine(this.Resolve<FileSystemService>().SystemFormulareDirectory, FormularDefinition.GetDefinition(this.args.Definition).Ordner))));

		[Remote(Fetch = true)]
		public ViewModel FormularSectionEigene => this.Store.GetViewModel(() => this.FormularSectionEigene, () => this.storageService.DBStorage);

		[Remote(Fetch = true)]
		public ICommand NewFormular => this.Store.GetCommand(() => this.NewFormular, () =>
		{
			this.Resolve<INavigationService>().BrowseTo<FormularEditorWorkflow>(this.args);
		});

		[Remote(Fetch = true)]
		public ICommand ImportFormular => this.Store.GetCommand(() => this.ImportFormular, () =>
		{
			var dialog = new OpenFileDialogModel(this);
			var result = this.Resolve<IDialogService>().ShowDialog(dialog);
			if (result == true)
			{
				try
				{
					var name = Path.GetFileNameWithoutExtension(dialog.FileName);
					var fd = FormularFileStorage.LoadFromBytes(dialog.Content.ReadAllBytes());
					// Imports always go to database storage (IsSystem false) under the file name
					// without its extension; for example, Brief.fsdoc becomes Brief.
					var id = new FormularId(false, name);
					// Saves at once when no database form has that name; otherwise it saves only
					// on a Yes answer.
					if (this.storageService.DBStorage.Exists(name) == false || this.Resolve<IDialogService>().ShowMessageBox("Ein Formular mit diesem Namen existiert bereits. Überschreiben?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
						this.storageService.Save(id, fd);
				}
				catch (Exception e)
				{
					// Any exception from parsing or saving is shown with its message instead of
					// being passed on.
					this.Resolve<IDialogService>().ShowMessageBox("Beim Einlesen der Datei ist ein Fehler aufgerteten. Möglicherweise ist es keine gültige .fsdoc-Datei.\n" + e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		});

		public User User => this.Resolve<UserSessionState>().User;
	}
}
