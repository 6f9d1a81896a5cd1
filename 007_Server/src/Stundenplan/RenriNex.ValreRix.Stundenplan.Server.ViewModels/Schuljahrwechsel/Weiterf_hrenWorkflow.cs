/*
 * Runs the school year continuation under the SchuelerVersetzen ACL. The constructor loads this
 * year's classes and adds a next-year class for each class below Stufe 4. It loads the current
 * student movements and gives every class its own list of matching movements. It then shows a
 * NichtVersetzungsansichtViewModel over a NichtVersetzung built from these classes. That view's
 * callback saves the continuation in a Serializable transaction. If DSLoeschjahr is set, it also
 * deletes old former students, teachers and orphaned ErzbPerson records, then browses back. A
 * Navigating handler guards against leaving with unsaved changes.
 */
using RenriNex.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Windows;
using RenriNex.Ambassador;
using RenriNex.Entities.Fetching;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("SchuelerVersetzen")]
    public class WeiterführenWorkflow : ContentViewModel
    {
        /// <summary>
        /// Records each deletion made during the DSLoeschjahr cleanup.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(WeiterführenWorkflow));
        public WeiterführenWorkflow(ViewModel owner)
            : base(owner)
        {
            BasisItemContext context = this.Resolve<BasisItemContext>();
            List<Klasse> klassen;
            NichtVersetzung nichtVersetzung;
            IEnumerable<SchülerBewegung> schülerBewegungen;
            using (var tx = context.BeginTransaction())
            {
                klassen = BasisItemContextTransaction.QueryKlassenDesSchuljahres(tx).ToList();
                // Loops over a copy because follow-up classes are appended to klassen inside the
                // loop. Enumerating the list itself while adding would throw
                // InvalidOperationException.
                foreach (Klasse kl in klassen.ToArray())
                {
                    // A Stufe 3 class gets a Stufe 4 follow-up and a Stufe 4 class gets none.
                    // Added classes are never revisited because the copy is fixed.
                    if (kl.Stufe < 4)
                    {
                        // create the follow up class
                        Klasse nextYearsClass = context.CreateKlasse(context.Schule.LaufendesSchuljahr.Value + 1);
                        // Added to klassen, so the new class also receives a movement list below
                        // and reaches NichtVersetzung and Weiterführen.
                        klassen.Add(nextYearsClass);
                        nextYearsClass.Parallelkennung = kl.Parallelkennung;
                        nextYearsClass.Stufe = kl.Stufe + 1;
                        nextYearsClass.Klassenlehrer = kl.Klassenlehrer;
                    }
                }

                // The students, addresses and photos are fetched eagerly. The query is
                // materialised while the transaction is open because the list is used after the
                // block.
                schülerBewegungen = BasisItemContextTransaction.QuerySchülerBewegungenAktuellDesSchuljahres(tx)
                        .Fetch(bew => bew.Schüler).ThenFetch(s => s.Adresse)
                        .Fetch(bew => bew.Schüler).ThenFetch(s => s.FotoBitmap)
                        .ToList();

            }

            // Runs after the transaction closed, over both existing and newly created classes.
            foreach (var kl in klassen)
            {
                // bew.Klasse holt sich die Klasse des laufenden Schuljahres aus dem Klassenobjekt
                // Es muss aber mit der Klasse des kommendens Schuljahres verglichen werden
                Klasse temp = kl;
                // Each class gets a new ObservableCollection of the movements whose Klasse equals
                // it. A class without matches gets an empty collection.
                kl.SchülerBewegungenAlle.Override(new System.Collections.ObjectModel.ObservableCollection<SchülerBewegung>(schülerBewegungen.Where((bew) => bew.Klasse == temp).ToList()));
            }

            // Receives the same klassen list, including the new classes, that Weiterführen gets
            // later.
            nichtVersetzung = new NichtVersetzung(context, klassen);

            // The callback runs the continuation save first, then the optional cleanup saves, then
            // navigation back.
            this.Content = new NichtVersetzungsansichtViewModel(this, nichtVersetzung, () =>
                {
                    context.Save((tx) =>
                        {
                            // Set inside the save delegate, so the wait control replaces the view
                            // while the save runs.
                            this.Content = new WaitControlModel(this);
                            // These two query results are discarded. Their only effect here is
                            // running the fetches of Fremdsprachen and SchullaufbahnsIntern in
                            // this transaction.
                            BasisItemContextTransaction.QuerySchülerBewegungenAktuellDesSchuljahres(tx).FetchMany(bew => bew.Fremdsprachen).ToList();
                            BasisItemContextTransaction.QuerySchülerBewegungenAktuellDesSchuljahres(tx).Fetch(bew => bew.Schüler).ThenFetchMany(s => s.SchullaufbahnsIntern).ToList();
                            List<LehrerBewegung> lehrerBewegungen = BasisItemContextTransaction.QueryLehrerBewegungenAktuellDesSchuljahres(tx).FetchMany(bew => bew.Abwesenheiten).ToList();
                            List<VerwaltungsmitarbeiterBewegung> mitarbeiterBewegungen = BasisItemContextTransaction.QueryVerwaltungsmitarbeiterBewegungenAktuellDesSchuljahres(tx).FetchMany(bew => bew.Abwesenheiten).ToList();
                            // Uses schülerBewegungen loaded in the constructor together with the
                            // teacher and staff lists loaded in this transaction.
                            WeiterführenContext.Weiterführen(context, klassen, schülerBewegungen, lehrerBewegungen, mitarbeiterBewegungen, nichtVersetzung);
                        },
                        System.Data.IsolationLevel.Serializable);

                    // Cleanup only runs when DSLoeschjahr has a value. It is two more Save calls
                    // with ReadCommitted, separate from the Serializable save above.
                    if (context.Schule.DSLoeschjahr.HasValue)
                    {
                        context.Save((tx) =>
                            {
                                List<SchülerBewegung> schuljahreBewegungen = BasisItemContextTransaction.Query<SchülerBewegung>(tx).WhereEhemalig(tx).ToList();
                                List<LehrerBewegung> lehrerBewegungen = BasisItemContextTransaction.Query<LehrerBewegung>(tx).WhereEhemalig(tx).ToList();
                                foreach (var bew in schuljahreBewegungen)
                                {
                                    // Schuljahr 100 with DSLoeschjahr 3 gives 103. The student is
                                    // deleted when LaufendesSchuljahr is 104, but kept at 103. A
                                    // null Schuljahr gives null and is never deleted.
                                    int? schuljahr = bew.Schuljahr + context.Schule.DSLoeschjahr.Value;
                                    if (schuljahr < context.Schule.LaufendesSchuljahr.Value && schuljahr != null)
                                    {
                                        WeiterführenWorkflow.log.Info("Ehemaliger Schüler gelöscht: " + bew.Schüler.Vollname);
                                        // Deletes the Schüler record itself, not only the
                                        // movement.
                                        bew.Schüler.Delete();
                                    }
                                }
                                foreach (var bew in lehrerBewegungen)
                                {
                                    // Same rule as for students, here deleting the Lehrer.
                                    int? schuljahr = bew.Schuljahr + context.Schule.DSLoeschjahr.Value;
                                    if (schuljahr < context.Schule.LaufendesSchuljahr.Value && schuljahr != null)
                                    {
                                        WeiterführenWorkflow.log.Info("Ehemaliger Lehrer gelöscht: " + bew.Lehrer.Vollname);
                                        bew.Lehrer.Delete();
                                    }
                                }
                            },
                            System.Data.IsolationLevel.ReadCommitted);
                        // Its own ReadCommitted save that runs after the deletion save.
                        // WhereVerwaist is enumerated directly inside the delegate.
                        context.Save((tx) =>
                            {
                                var verwaisteErzbPersonen = BasisItemContextTransaction.Query<ErzbPerson>(tx).WhereVerwaist();
                                foreach (var ep in verwaisteErzbPersonen)
                                {
                                    WeiterführenWorkflow.log.Info("Verwaiste sorgeberechtigte Person gelöscht: " + ep.Vollname);
                                    ep.Delete();
                                }
                            },
                            System.Data.IsolationLevel.ReadCommitted);
                    }
                    // Reached only if every Save returns without throwing.
                    this.Resolve<INavigationService>().BrowseBack();
                });

            // A check-only probe is cancelled whenever the context is dirty. A real navigation
            // with a dirty context asks for confirmation and is cancelled only on No. A clean
            // context never blocks navigation.
            this.Resolve<INavigationService>().Navigating += (sender, e) =>
                {
                    if (e.CheckOnly) e.Cancel = context.IsDirty;
                    else if (context.IsDirty && this.Resolve<IDialogService>().ShowMessageBox("Wollen Sie wirklich das Weiterführen abbrechen?\nAlle Einstellungen gehen dabei verloren.", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                    }
                };

        }
    }
}
