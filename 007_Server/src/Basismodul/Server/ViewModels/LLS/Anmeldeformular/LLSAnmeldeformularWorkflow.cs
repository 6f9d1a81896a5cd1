/*
 * Builds a print preview of the LLS registration form for a list of current school-year student
 * movements, after asking for the school's lending fee. The constructor loads the form and a
 * "Briefbogen" template through two FormularStorageService instances that point at different
 * folders. It queries the recipients in a read-committed transaction and registers a
 * FormularPrintViewSource that combines form, template, context and recipients. The result of
 * LLSEntgeltDialogModel then decides between saving the context and starting the preview footer,
 * or navigating back. A VersionException raised in any of these steps shows a warning and
 * navigates back instead.
 */
using System;
using System.Collections.Generic;
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul.Workflows.Api;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Linq;
using System.Data;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("LlsVerwalten")]
    public class LLSAnmeldeformularWorkflow : GraphWorkflow
    {
        public const string FormularName = "LLS Anmeldeformular";

        public LLSAnmeldeformularWorkflow(ViewModel owner, LLSAnmeldeformularWorkflowArgs args)
            : base(owner)
        {
            var ic = Resolve<BasisItemContext>();
            try 
            {
                var storageService = new FormularStorageService(this,
                    Resolve<ItemPersistenceService<BasisItemContext>>(),
                    Resolve<FileSystemService>(),
                    FormularDefinition.GetDefinition("LLSAnmeldung").Ordner);
                RegisterInstance(storageService);

                // The first argument is true when DBStorage holds no entry named FormularName. The
                // letterhead lookup at the "Briefbogen" load uses the same pattern.
                var id = new FormularId(!storageService.DBStorage.Exists(FormularName),
                    FormularName);

                List<SchülerBewegung> empfängers;
                // Without explicit recipients, every current-year movement is taken except those
                // at Klassenstufe.Vier. With explicit recipients, only the referenced movements
                // are taken.
                if (args.Empfängers == null)
                {
                    using (var tx = ic.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        // The level comes from the class when one is set, otherwise from
                        // KlassenstufeWennKlasseNull. Level Vier is excluded in both cases. The
                        // result is sorted by class, then surname, then first name.
                        empfängers = BasisItemContextTransaction.QuerySchülerBewegungenAktuellDesSchuljahres(tx)
                            .Where(bew => (bew.Klasse != null && bew.Klasse.Stufe != Klassenstufe.Vier) ||
                                          (bew.Klasse == null && bew.KlassenstufeWennKlasseNull != Klassenstufe.Vier))
                            .OrderBy(x => x.Klasse)
                            .ThenBy(x => x.Schüler.Name)
                            .ThenBy(x => x.Schüler.Vorname)
                            .ToList();
                    }
                }
                else
                {
                    using (var tx = ic.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        // Referenced ids that are not among the current-year movements are dropped
                        // without notice. The order of the references is ignored, because the same
                        // sorting as the other branch is applied.
                        var ids = args.GetEmpfängerReferences().Select(reference => reference.Id).ToArray();
                        empfängers = BasisItemContextTransaction.QuerySchülerBewegungenAktuellDesSchuljahres(tx)
                            .Where(bew => ids.Contains(bew.Id))
                            .OrderBy(x => x.Klasse)
                            .ThenBy(x => x.Schüler.Name)
                            .ThenBy(x => x.Schüler.Vorname)
                            .ToList();
                    }
                }

                var formularStorageService = new FormularStorageService(this,
                    Resolve<ItemPersistenceService<BasisItemContext>>(),
                    Resolve<FileSystemService>(),
                    FormularDefinition.GetDefinition("Schule").Ordner);
                var vorlageId = new FormularId(!formularStorageService.DBStorage.Exists("Briefbogen"),
                    "Briefbogen");
                var vorlage = formularStorageService.Load(vorlageId);

                var formular = storageService.Load(id);
                // The recipients are passed as an array, in the sorted order from the query, so
                // the print source gets one fixed list.
                RegisterInstance<IPrintViewSource>(new FormularPrintViewSource(formular, vorlage, ic, empfängers.ToArray()));

                AddNode<LLSAnmeldeformularPrintPreviewFooterViewModel>();

                // The dialog binds its fee box to ic.Schule.LLSLeihentgelt, so the entered value
                // changes the school entity held by this context.
                var dialog = new LLSEntgeltDialogModel(this, ic.Schule);
                var dialogService = Resolve<IDialogService>();
                var result = dialogService.ShowDialog(dialog);
                // ShowDialog returns a nullable bool. Both false and null count as cancel and lead
                // back without saving.
                if (result == true)
                {
                    // Saving here persists the fee entered in the dialog before the preview
                    // starts.
                    ic.Save(IsolationLevel.ReadCommitted);
                    Start<LLSAnmeldeformularPrintPreviewFooterViewModel>();
                }
                else
                {
                    Resolve<INavigationService>().BrowseBack();
                }
            }
            catch (VersionException)
            {
                var dialogService = Resolve<IDialogService>();
                dialogService.ShowMessageBox("Das Formular wurde mit einer neueren Version von ValreRix erstellt. Bitte aktualisieren Sie das Programm, um das Formular verwenden zu können.",
                                             "Warnung",
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Warning,
                                             MessageBoxResult.None,
                                             MessageBoxOptions.None);

                Resolve<INavigationService>().BrowseBack();
            }
        }
    }
}
