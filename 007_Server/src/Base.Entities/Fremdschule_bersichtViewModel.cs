/*
 * Lists the Fremdschule entities in the item context as selectable rows sorted by Name1, and lets
 * the user merge several selected ones into one. The constructor opens one transaction and loads
 * every Schüler with a WeiterfuehrendeSchule, plus all Fremdschule entities. The same Schüler
 * array goes to every row, so pupil counts and the merge work on one shared set. A row is removed
 * from the backing collection when its entity raises Deleted, and the sorted view given to the UI
 * follows those changes.
 */
using System;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow("SchuleAendern")]
    [DisplayName("Fremdschulenübersicht")]
    public class FremdschuleÜbersichtViewModel : ViewModel
    {
        private readonly BasisItemContext context;
        private readonly ObservableCollection<SelectableViewModel<FremdschuleViewModel>> fremdschulen;
        private readonly IObservableView<SelectableViewModel<FremdschuleViewModel>> view;
        /// <summary>
        /// Every FremdschuleViewModel shares this array, and the merge command rewrites
        /// WeiterfuehrendeSchule on these same objects, so each row's count sees the change.
        /// </summary>
        private readonly Schüler[] schülers;
        private readonly ICommand commandZusammenführen;

        public FremdschuleÜbersichtViewModel(ViewModel owner, BasisItemContext context, IDialogService dialogService): base(owner)
        {
            this.context = context;
            using(var tx = context.BeginTransaction())
            {
                schülers = tx.Query<Schüler>().Where(s => s.WeiterfuehrendeSchule != null).ToArray();

                fremdschulen = new ObservableCollection<SelectableViewModel<FremdschuleViewModel>>(
                    tx.Query<Fremdschule>().ToList().Select(k =>
                    {
                        var viewModel = new SelectableViewModel<FremdschuleViewModel>(this, new FremdschuleViewModel(this, k, schülers));
                        // Removing the row on Deleted keeps the list in step with every Delete
                        // call, whether it comes from the row's own command or from the merge
                        // below.
                        k.Deleted += (sender, e) =>
                        {
                            fremdschulen.Remove(viewModel);
                        };
                        return viewModel;
                    })
                    );
                view = fremdschulen.ToView(ks => ks.OrderBy(k => k.Item.Fremdschule.Name1));
            }

            commandZusammenführen = new RelayCommand((p) =>
            {
                    
                // ToArray takes a snapshot because each Delete below fires a Deleted handler that
                // removes rows from fremdschulen. The Name1 order makes the first entry supply the
                // merged name: selecting "B" and "A" gives a merged school named "A".
                var selectedFremdschulen = fremdschulen.Where(sel => sel.IsSelected).Select(sel => sel.Item.Fremdschule).OrderBy(k => k.Name1).ToArray();
                // With zero or one school selected, the command does nothing.
                if (selectedFremdschulen.Length > 1)
                {
                    var merged = context.Create<Fremdschule>();
                    merged.Deleted += (sender, e) =>
                    {
                        fremdschulen.Remove(fremdschulen.FirstOrDefault(k => k.Item.Model == merged));
                    };
                    merged.Name1 = selectedFremdschulen[0].Name1;
                    foreach(var fremdschule in selectedFremdschulen)
                    {
                        foreach(var schüler in schülers.Where(s => s.WeiterfuehrendeSchule == fremdschule))
                        {
                            schüler.WeiterfuehrendeSchule = merged;
                        }
                        fremdschule.Delete();
                    }
                    fremdschulen.Add(new SelectableViewModel<FremdschuleViewModel>(this, new FremdschuleViewModel(this, merged, schülers)));
                }
            });
        }

        public IEnumerable<SelectableViewModel<FremdschuleViewModel>> Fremdschulen => view;

        public ICommand CommandZusammenführen => commandZusammenführen;
    }
}
