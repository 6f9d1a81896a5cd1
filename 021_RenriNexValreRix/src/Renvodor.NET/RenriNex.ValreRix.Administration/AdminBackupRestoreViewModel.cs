/*
 * Drives the admin screen for full backup and restore of the server's data. Backup has the server
 * write into a temp file while a non-cancellable progress dialog runs inside a maintenance
 * wrapper, then lets the user save that file. Restore is static so any view model can start it: it
 * asks for a file, requires confirmation, runs the server restore under maintenance, deletes the
 * chosen file and reports success. Selective restore navigates to ImportMandantViewModel, and
 * RestoreItems lists the server's automatic backups.
 */
namespace RenriNex.ValreRix.Administration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using RenriNex.Entities;
    using RenriNex.ValreRix.Platform;
    using RenriNex.ViewModels;

    [Workflow]
    public class AdminBackupRestoreViewModel
        : ViewViewModel
    {
        /// <summary>
        /// Resolved once in the constructor and shared by the backup command and RestoreItems.
        /// </summary>
        private readonly IAdminServerState serverState;

        public AdminBackupRestoreViewModel(ViewModel owner)
            : base(owner)
        {
            serverState = Resolve<IAdminServerState>();
        }

        public ICommand CommandBackup
        {
            get
            {
                return Store.GetCommand(
                    () => CommandBackup,
                    () =>
                        {
                            // A fresh temp path is passed to serverState.Backup, which writes the
                            // backup there before the save dialog is shown.
                            var tempFile = Path.GetTempFileName();

                            try
                            {
                                // The backup runs as the dialog's background work with canCancel
                                // false; ShowDialog returns only after it ends.
                                UserServerHelper.DoMaintenance(
                                    this,
                                    () => Resolve<IDialogService>().ShowDialog(
                                        new BackgroundWorkerDialogModel(this, "Komplettsicherung", progressInfo => serverState.Backup(tempFile), canCancel: false)));

                                // The suggested name uses the current culture's short date format
                                // ("d").
                                var saveFileDialogModel = new SaveFileDialogModel(
                                    this)
                                {
                                    ContentType = "application/zip",
                                    FileName = $"Sicherung-{DateTime.Now:d}.fsobak",
                                };

                                // ShowDialog yields a nullable bool; only true copies the backup,
                                // while false or null leaves it only in the temp file.
                                if (Resolve<IDialogService>().ShowDialog(saveFileDialogModel) == true)
                                {
                                    saveFileDialogModel.Content.CopyFromFile(tempFile);
                                }
                            }
                            catch (Win32Exception ex)
                            {
                                // Only Win32Exception is shown to the user here; other exceptions
                                // leave the command handler.
                                Resolve<IDialogService>().ShowMessageBox(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        });
            }
        }

        public ICommand CommandRestore
        {
            get
            {
                // Delegates to the static Restore so this command and other callers share one
                // flow.
                return Store.GetCommand(
                    () => CommandRestore,
                    () => Restore(this));
            }
        }

        public ICommand CommandRestoreSelektiv
        {
            get
            {
                return Store.GetCommand(
                    () => CommandRestoreSelektiv,
                    () =>
                        {
                            Resolve<INavigationService>().BrowseTo<ImportMandantViewModel>();
                        });
            }
        }

        public IEnumerable<RestoreItemViewModel> RestoreItems
        {
            get
            {
                // ToArray builds each RestoreItemViewModel once per evaluation instead of again on
                // every enumeration of the paths.
                return Store.GetConst(
                    () => RestoreItems,
                    () => serverState.GetAutoBackups().Select(path => new RestoreItemViewModel(this, path)).ToArray());
            }
        }

        /// <summary>
        /// Takes any ViewModel and resolves services from it; cancelling the file dialog returns
        /// without any message.
        /// </summary>
        public static void Restore(ViewModel viewModel)
        {
            IAdminServerState serverState = viewModel.Resolve<IAdminServerState>();

            var openFileDialog = new OpenFileDialogModel(viewModel);
            if (viewModel.Resolve<IDialogService>().ShowDialog(openFileDialog) == true)
            {
                // Only an explicit true confirms; false or null shows the cancellation notice
                // below.
                if (viewModel.Resolve<IDialogService>()
                    .ShowDialog(new BestätigungDialogModel(viewModel, "ALLE bestehenden Daten mit der Wiederherstellung überschreiben?"))
                    == true)
                {
                    try
                    {
                        UserServerHelper.DoMaintenance(
                            viewModel,
                            () =>
                                {
                                    viewModel.Resolve<IDialogService>().ShowDialog(
                                        new BackgroundWorkerDialogModel(
                                            viewModel,
                                            "Komplettwiederherstellung",
                                            progressInfo =>
                                                {
                                                    // The chosen file is deleted only if Restore returns
                                                    // without throwing.
                                                    serverState.Restore(openFileDialog.Content.Path);
                                                    openFileDialog.Content.DeleteFile();
                                                },
                                            canCancel: false));

                                    // Shown after the progress dialog closes, still inside the
                                    // maintenance wrapper.
                                    viewModel.Resolve<IDialogService>().ShowMessageBox(
                                        "Die Daten wurden erfolgreich wiederhergestellt.",
                                        "Hinweis",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Information);
                                });
                    }
                    catch (Win32Exception ex)
                    {
                        // Win32Exception, InvalidDataException, IOException and
                        // DatabaseVersionException each end in the same error box with the
                        // exception message; other exceptions propagate to the caller.
                        viewModel.Resolve<IDialogService>().ShowMessageBox(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (InvalidDataException ex)
                    {
                        viewModel.Resolve<IDialogService>().ShowMessageBox(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (IOException ex)
                    {
                        viewModel.Resolve<IDialogService>().ShowMessageBox(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (DatabaseVersionException ex)
                    {
                        viewModel.Resolve<IDialogService>().ShowMessageBox(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    viewModel.Resolve<IDialogService>().ShowMessageBox(
                        "Wiederherstellung durch den Benutzer abgebrochen.",
                        "Hinweis",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
        }
    }
}
