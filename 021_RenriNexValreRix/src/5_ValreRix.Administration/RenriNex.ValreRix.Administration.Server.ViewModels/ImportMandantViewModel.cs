/*
 * Imports schools (Schule) and users from a backup file into the current database. The constructor
 * restores the backup into a temporary database and opens it as the source context. It loads the
 * source schools as selectable items and the destination schools for comparison, and it finds the
 * source users whose user name is missing in the destination. CommandImport installs licenses and
 * checks that the schools may be combined. It then copies the selected schools and the missing
 * users inside a maintenance callback and a cancellable progress dialog. The fields are set once
 * in the constructor and read by the command; if loading fails or the file dialog is cancelled,
 * they stay unset and the view navigates back.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Basismodul.Server.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using Users = RenriNex.ValreRix.Administration.UserServerHelper;

namespace RenriNex.ValreRix.Administration
{
    [Workflow(typeof(PageWorkflow<>))]
    [DisplayName("Schulen einlesen")]
    public class ImportMandantViewModel : ViewViewModel
    {
        /// <summary>
        /// Context over the temporary database restored from the backup; it is only set once the
        /// restore has succeeded.
        /// </summary>
        private readonly BasisItemContext contextSrc;
        /// <summary>
        /// Context of the current database; it is created before the file dialog, so it exists even
        /// when the import is abandoned.
        /// </summary>
        private readonly BasisItemContext contextDst;
        /// <summary>
        /// Destination schools read once in the constructor; the command works on this snapshot and
        /// does not re-query.
        /// </summary>
        private readonly IEnumerable<Schule> schulenDst;
        /// <summary>
        /// One MandantViewModel per source school, sorted by Schulname and then by Schulname2.
        /// </summary>
        private readonly SelectableCollectionViewModel<MandantViewModel> selectableItems;
        /// <summary>
        /// A deferred Where over an already loaded list, so it is filtered again against the same
        /// usersDst list each time it is enumerated.
        /// </summary>
        private readonly IEnumerable<User> usersMissing;

        public ImportMandantViewModel(ViewModel owner, ImportMandantWorkflowArgs args)
            : base(owner)
        {
            contextDst = Resolve<ItemPersistenceService<BasisItemContext>>().CreateContext(this);

            var dlg = new OpenFileDialogModel(this);
            // When args.Path is set, the || short-circuits and the file dialog is never shown; a
            // dialog result of false or null falls through to BrowseBack.
            if (args.Path != null || Resolve<IDialogService>().ShowDialog(dlg) == true)
            {
                string path = args.Path ?? dlg.Content.Path;
                try
                {
                    // A fresh temporary file serves as the database that the backup is restored
                    // into.
                    var connectionDst = BasismodulFactory.CreateConnectionDescription(Path.GetTempFileName());
                    new BackupService( connectionDst, null, null, null).Restore(path);
                    // Only a file picked in the dialog is removed after the restore; a path passed
                    // in through args is left in place.
                    if (args.Path == null)
                    {
                        dlg.Content.DeleteFile();
                    }

                    contextSrc = BasismodulFactory.CreateContext(connectionDst, this);
                    using (var txSrc = contextSrc.BeginTransaction(IsolationLevel.ReadCommitted))
                    using (var txDst = contextDst.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        schulenDst = txDst.Query<Schule>().ToList();
                        selectableItems = new SelectableCollectionViewModel<MandantViewModel>(this,
                            txSrc.Query<Schule>().ToList().OrderBy(s => s.Schulname).ThenBy(s => s.Schulname2).Select((schule) => new MandantViewModel(this, schule)));
                        foreach (var selectableItem in this.selectableItems)
                        {
                            // A source school whose Serial already exists in the destination
                            // starts deselected, and selecting it needs a confirmation because the
                            // import replaces it.
                            if (schulenDst.Any(schuleDst => schuleDst.Serial == selectableItem.Item.Mandant.Serial))
                            {
                                selectableItem.IsSelected = false;
                                selectableItem.IsSelectedChanging += (sender, e) => // Confirmation dialog if user selected already.
                                {
                                    // Only a change from unselected to selected is guarded;
                                    // deselecting passes straight through. e.Cancel is set first
                                    // and cleared only if the dialog returns true, so closing the
                                    // dialog keeps the school unselected.
                                    if (!selectableItem.IsSelected)
                                    {
                                        e.Cancel = true;
                                        if (this.Resolve<IDialogService>().ShowDialog(new BestätigungDialogModel(this, "Möchten Sie die Schule wirklich ersetzen? Dabei gehen alle eingegebenen Daten verloren (Schüler, Lehrer usw.).")) == true)
                                        {
                                            e.Cancel = false;
                                        }
                                    }
                                };
                            }
                        }

                        List<User> usersDst = txDst.Query<User>().ToList();
                        // Users are matched by exact UserName equality, so "Admin" and "admin"
                        // count as different and the source user would be listed as missing.
                        this.usersMissing = txSrc.Query<User>().ToList()
                            .Where(userSrc => !usersDst.Any(userDst => userDst.UserName == userSrc.UserName));
                        this.ShouldImportMissingUsers = true;
                    }
                }
                catch (InvalidDataException e)
                {
                    Resolve<IDialogService>().ShowMessageBox(e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                    Resolve<INavigationService>().BrowseBack();
                }
                catch (DatabaseVersionException e)
                {
                    Resolve<IDialogService>().ShowMessageBox(e.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None);
                    Resolve<INavigationService>().BrowseBack();
                }
            }
            else
            {
                Resolve<INavigationService>().BrowseBack();
            }
        }

        public SelectableCollectionViewModel<MandantViewModel> SelectableItems
        {
            get { return selectableItems; }
        }

        public IEnumerable<User> UsersMissing
        {
            get { return usersMissing; }
        }

        public bool ShouldImportMissingUsers
        {
            get { return Store.Get(() => ShouldImportMissingUsers); }
            set { Store.Set(() => ShouldImportMissingUsers, value); }
        }

        public ICommand CommandImport
        {
            get
            {
                return Store.GetCommand(() => CommandImport, () =>
                {
                    // Deferred query, re-evaluated on every use, so each check below sees the
                    // current IsSelected values.
                    var selectedItems = selectableItems.Where(item => item.IsSelected);
                    // Proceeds if at least one school is selected, or if missing users exist and
                    // their import is switched on; otherwise it only shows the nothing-selected
                    // message.
                    if (selectedItems.Count() > 0 || (ShouldImportMissingUsers && usersMissing.Count() > 0))
                    {
                        // Licenses are refreshed for the destination schools and the selected
                        // source schools together. A WebException is swallowed so that an offline
                        // machine can still import with whatever license state the school already
                        // has.
                        foreach (var schule in schulenDst.Union(selectedItems.Select(s => s.Item.Mandant)))
                        {
                            try
                            {
                                schule.DownloadAndInstallLicense();
                            }
                            catch (WebException)
                            {
                            }
                        }
                        contextDst.Save(IsolationLevel.ReadCommitted); // It´s important to store into DST database first. Otherwise new serial id will be used and ID-Mapping breaks!
                        contextSrc.Save(IsolationLevel.ReadCommitted);
                        // Import is allowed if every involved school is mandantenfaehig, or if the
                        // single destination school is the single selected one (same Serial), or
                        // if the destination is empty and one school is selected. Example: an
                        // empty destination with one non-mandantenfaehig selection passes the
                        // third case, but two selections with one invalid school fail every case.
                        if ((schulenDst.All(s => s.IsMandantenfaehigValid)
                            && selectedItems.All(s => s.Item.Mandant.IsMandantenfaehigValid))
                           || (schulenDst.Count() == 1 && selectedItems.Count() == 1 && schulenDst.First().Serial == selectedItems.First().Item.Mandant.Serial) // Backup is from the destination database.
                           || (schulenDst.Count() == 0 && selectedItems.Count() == 1))

                        {
                            UserServerHelper.DoMaintenance(this, () =>
                                {
                                    if (Resolve<IDialogService>()
                                        .ShowDialog(new BackgroundWorkerDialogModel(this, "Mandanten importieren",
                                        progressInfo =>
                                        {
                                            // The first 5 percent of progress covers an automatic
                                            // backup, which is taken before any destination data
                                            // is changed.
                                            progressInfo.CreateSubProgress(0, 5, "Datensicherung");
                                            Resolve<IBackupService>().AutoBackupUnique();
                                            // A new source transaction is opened for the copy; the
                                            // constructor's transactions were already disposed.
                                            using (var txSrc = contextSrc.BeginTransaction(IsolationLevel.ReadCommitted))
                                            {
                                                // All destination changes run in one Save callback
                                                // under Serializable isolation. Any dialog result
                                                // other than true, including a thrown
                                                // CancelException, is reported below as cancelled by
                                                // the user.
                                                contextDst.Save(txDst =>
                                                {
                                                    // Maps each source school to its copied destination
                                                    // school, so users can later be re-linked to the new
                                                    // rows.
                                                    var schulenMap = new Dictionary<Schule, Schule>();
                                                    // The remaining 5 to 100 percent are split into one
                                                    // step per selected school.
                                                    var mainProgressInfo = progressInfo.CreateSubProgress(5, 100).CreateSteps(selectedItems.Count());
                                                    foreach (var schuleSrc in selectedItems.Select(si => si.Item.Mandant))
                                                    {
                                                        mainProgressInfo.ReportStepBegin(string.Format("{0}", schuleSrc.Schulname));
                                                        var schuleDst = schulenDst.FirstOrDefault(schule => schule.Serial == schuleSrc.Serial);
                                                        var importProgressInfo = mainProgressInfo.CreateSubProgress();
                                                        // An existing school with the same Serial is deleted
                                                        // first, using 0 to 20 percent of that school's
                                                        // progress; the copy then uses 20 to 100, or 0 to
                                                        // 100 for a new school.
                                                        if (schuleDst != null)
                                                        {
                                                            schuleDst.DeleteWithProgress(importProgressInfo.CreateSubProgress(0, 20, "Löschen"));
                                                        }
                                                        schulenMap.Add(schuleSrc, schuleSrc.CopyTo(txSrc, txDst, importProgressInfo.CreateSubProgress(schuleDst != null ? 20 : 0, 100, "Einlesen")));
                                                    }
                                                    // Cancellation is checked only after all schools are
                                                    // copied and again after the users, not inside the
                                                    // school loop.
                                                    if (progressInfo.IsCancelled)
                                                    {
                                                        throw new CancelException();
                                                    }
                                                    mainProgressInfo.ReportStepBegin("Speichern");
                                                    if (ShouldImportMissingUsers)
                                                    {
                                                        // Users are copied after all schools, so the map
                                                        // already holds every imported school they may refer
                                                        // to.
                                                        foreach (User user in usersMissing)
                                                        {
                                                            user.CopyTo(txSrc, txDst, schulenMap);
                                                        }
                                                    }
                                                    if (progressInfo.IsCancelled)
                                                    {
                                                        throw new CancelException();
                                                    }
                                                    // From here on the user can no longer cancel,
                                                    // because the callback returns and the save goes
                                                    // ahead.
                                                    progressInfo.SetCanCancel(false);
                                                }, IsolationLevel.Serializable);
                                            }
                                            
                                        }, true))
                                        == true)
                                    {
                                        Resolve<IDialogService>().ShowMessageBox("Die Daten wurden erfolgreich wiederhergestellt.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
                                        Resolve<INavigationService>().BrowseBack();
                                    }
                                    else
                                    {
                                        Resolve<IDialogService>().ShowMessageBox("Vom Benutzer abgebrochen.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
                                        Resolve<INavigationService>().BrowseBack();
                                    }
                                });
                        }
                        else
                        {
                            // Lists the non-mandantenfaehig schools from both the selection and
                            // the destination, one per line, as "Schulname - ( Serial )".
                            Resolve<IDialogService>().ShowMessageBox("Kein Import möglich, da folgende Schulen nicht mandantenfähig sind:\n"
                                 + string.Join("\n", (selectedItems
                                    .Where(s => !s.Item.Mandant.IsMandantenfaehigValid)
                                    .Select(s => string.Format("{0} - ( {1} )", s.Item.Mandant.Schulname, s.Item.Mandant.Serial)))
                                    .Union(schulenDst
                                    .Where(s => !s.IsMandantenfaehigValid)
                                    .Select(s => string.Format("{0} - ( {1} )", s.Schulname, s.Serial)))
                                    .ToArray()),
                                 "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
                        }
                    }
                    else
                    {
                        Resolve<IDialogService>().ShowMessageBox("Nichts zum Importieren ausgewählt.", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
                    }
                });
            }
        }

        /// <summary>
        /// True if the destination holds a list layout with the same Ordner and Name; both values
        /// are compared with ordinal string equality.
        /// </summary>
        private bool ListeExists(IEnumerable<SerializedListenlayout> listenDst, string ordner, string name)
        {
            return listenDst.Any(listeDst => { return ordner == listeDst.Ordner && name == listeDst.Name; });
        }

        /// <summary>
        /// True if the destination holds a form with the same Ordner and Name; it uses the same
        /// match as ListeExists.
        /// </summary>
        private bool FormularExists(IEnumerable<SerializedFormular> formulareDst, string ordner, string name)
        {
            return formulareDst.Any(formularDst => { return ordner == formularDst.Ordner && name == formularDst.Name; });
        }
    }
}
