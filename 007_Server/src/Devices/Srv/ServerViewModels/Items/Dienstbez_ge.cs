/*
 * Offers commands to edit, create, import, export and reset one named form template for a given
 * definition. A template is looked up first in database storage and otherwise in file storage.
 * Editing, creating and importing all navigate to FormularEditorNeuÄndernWorkflow. Reset deletes
 * the database copy, and the reset button is shown only while such a copy exists.
 */
using System;
using System.Windows.Input;
using RenriNex.ComponentModel;
using RenriNex.Queries;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
	public class FormularItemLinkList : RenriNex.ViewModels.ViewViewModel
	{
		readonly string name;
		readonly string definition;
		public FormularItemLinkList(RenriNex.ViewModels.ViewModel owner, string name, string definition) : base(owner)
		{
			this.name = name;
			this.definition = definition;
			// Sets the reset button's initial visibility from the current storage state.
			UpdateVisibility();
		}
		public ICommand CommandFormularÄndern {
			get {
				return Store.GetCommand(() => CommandFormularÄndern, () => {
					// Editing passes the template as Name, while creating passes it as NewName.
					RenriNex.ViewModels.NavigationContextHelper.BrowseTo<FormularEditorNeuÄndernWorkflow>(Resolve<INavigationService>(), new FormularEditorWorkflowArgs { Name = name, Definition = definition });			
				});
			}
		}
		public ICommand CommandFormularNeu {
			get {
				return Store.GetCommand(() => CommandFormularNeu, () => {
					RenriNex.ViewModels.NavigationContextHelper.BrowseTo<FormularEditorNeuÄndernWorkflow>(Resolve<INavigationService>(), new FormularEditorWorkflowArgs { Definition = definition, NewName = name });
				});
			}
		}
		public ICommand CommandFormularImportieren {
			get {
				return Store.GetCommand(() => CommandFormularImportieren, () => {
					OpenFileDialogModel model = new OpenFileDialogModel(this);
					// ShowDialog returns bool?, so a null result counts as cancelled, the same as
					// false.
					if(Resolve<IDialogService>().ShowDialog(model) == true) {
						// The file bytes are registered with BinaryDataService, and only the
						// returned id, as a string, reaches the editor together with the path.
						RenriNex.ViewModels.NavigationContextHelper.BrowseTo<FormularEditorNeuÄndernWorkflow>(Resolve<INavigationService>(), new FormularEditorWorkflowArgs { ImportPath = model.FileName, ImportGuid = Resolve<BinaryDataService>().RegisterData(model.Content.ReadAllBytes()).ToString(), Definition = definition, NewName = name });
					}					
				});
			}
		}
		public ICommand CommandFormularExportieren {
			get {
				return Store.GetCommand(() => CommandFormularExportieren, () => {
					SaveFileDialogModel model = new SaveFileDialogModel(this) { ContentType = "application/zip", FileName = name + ".docx" };
					if (Resolve<IDialogService>().ShowDialog(model) == true) {
						// The extension check ignores case: "Brief.DOCX" is kept, and "Brief"
						// becomes "Brief.docx".
						if (System.IO.Path.GetExtension(model.FileName).ToLower() != ".docx")
							model.FileName += ".docx";
						// A database copy takes precedence over the file-storage template.
						if(Resolve<FormularStorageService>().DBStorage.Exists(name))
							model.Content.WriteAllBytes(Resolve<FormularStorageService>().DBStorage.GetContent(name).Daten);
						else
							model.Content.WriteAllBytes(Resolve<FormularStorageService>().FileStorage.GetContent(name).Daten);
					}
				});
			}
		}
		public ICommand CommandFormularZurücksetzen {
			get {
				return Store.GetCommand(() => CommandFormularZurücksetzen, () => {
					// Because && short-circuits, the question is only asked when a database copy
					// exists, and only Yes deletes it.
					if (Resolve<FormularStorageService>().DBStorage.Exists(name) && Resolve<IDialogService>().ShowMessageBox("Wirklich zurücksetzen?", "Frage", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes) {
						Resolve<FormularStorageService>().DBStorage.Delete(name);
						// Hides the reset button again once the database copy is gone.
						UpdateVisibility();
					}
				});
			}
		}
		public System.Windows.Visibility VisibilityFormularZurücksetzen {
			get { return Store.Get(() => VisibilityFormularZurücksetzen); }
			set { Store.Set(() => VisibilityFormularZurücksetzen, value); }
		}
		void UpdateVisibility()
		{
			VisibilityFormularZurücksetzen = Resolve<FormularStorageService>().DBStorage.Exists(name) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		}
	}
}
