/*
 * Represents one backup file, shown by its file name without extension, with two ways to use it. A
 * full restore replaces all data through IAdminServerState.Restore, but only after a Yes answer
 * and inside DoMaintenance and a BackgroundWorkerDialogModel. A selective restore navigates to
 * ImportMandantViewModel, passing the file path.
 */
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration
{
	public class RestoreItemViewModel : ViewViewModel
	{
		private readonly string path;

		public RestoreItemViewModel(ViewModel owner, string path)
			: base(owner)
		{
			this.path = path;
		}

		public string Name
		{
			get { return Path.GetFileNameWithoutExtension(this.path); }
		}

		public ICommand CommandRestore
		{
			get
			{
				return this.Store.GetCommand(
					() => this.CommandRestore,
					() =>
					{
						// Resolved once before any dialog, then captured by the worker callback.
						IAdminServerState serverState = this.Resolve<IAdminServerState>();

						if (this.Resolve<IDialogService>().ShowMessageBox(
							"Alle eventuell bestehenden Daten mit der Wiederherstellung überschreiben?",
							"Frage",
							MessageBoxButton.YesNo,
							MessageBoxImage.Question) == MessageBoxResult.Yes)
						{
							try
							{
								this.DoMaintenance(
									() =>
									{
										// The worker dialog's result is not checked, so the
										// success message follows whenever ShowDialog returns
										// without throwing.
										this.Resolve<IDialogService>().ShowDialog(new BackgroundWorkerDialogModel(
											this,
											"Komplettwiederherstellung",
											progressInfo =>
											{
												serverState.Restore(this.path);
											},
											false));
										this.Resolve<IDialogService>().ShowMessageBox(
											"Die Daten wurden erfolgreich wiederhergestellt.",
											"Hinweis",
											MessageBoxButton.OK,
											MessageBoxImage.Asterisk);
									});
							}
							catch (Win32Exception ex)
							{
								// Only a Win32Exception escaping the maintenance call is shown
								// here; other exceptions are not caught.
								this.Resolve<IDialogService>().ShowMessageBox(
									ex.Message,
									"Fehler",
									MessageBoxButton.OK,
									MessageBoxImage.Error);
							}
						}
						else
						{
							// Any answer other than Yes is treated as cancellation.
							this.Resolve<IDialogService>().ShowMessageBox(
								"Wiederherstellung durch den Benutzer abgebrochen.",
								"Hinweis",
								MessageBoxButton.OK,
								MessageBoxImage.Asterisk);
						}
					});
			}
		}

		public ICommand CommandRestoreSelektiv
		{
			get
			{
				return this.Store.GetCommand(
					() => this.CommandRestoreSelektiv,
					() => this.Resolve<INavigationService>().BrowseTo<ImportMandantViewModel>(
						new ImportMandantWorkflowArgs { Path = this.path }));
			}
		}
	}
}
