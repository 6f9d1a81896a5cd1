/*
 * Lists the health insurers (Krankenkasse) for selection, deletes the ones no pupil references,
 * and merges selected ones. The constructor uses one transaction to load every pupil that has an
 * insurer and every insurer. It wraps each insurer in a selectable view model that shares that
 * pupil array, and exposes the wrappers sorted by Name1. It then deletes orphans and saves before
 * it builds the merge command. Each insurer's Deleted event removes its wrapper from the
 * collection, which keeps the list in step on both deletion paths.
 */
using System;
using System.ComponentModel;
using RenriNex.Entities;
using RenriNex.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>), typeof(SaveWorkflow<>), typeof(SaveFooterWorkflow<>))]
    [AclWorkflow("SchuleAendern")]
    [DisplayName("Krankenkassenübersicht")]
    public class KrankenkasseÜbersichtViewModel : ViewModel
    {
        private readonly BasisItemContext context;
        private readonly ObservableCollection<SelectableViewModel<KrankenkasseViewModel>> krankenkassen;
        private readonly IObservableView<SelectableViewModel<KrankenkasseViewModel>> view;
        /// <summary>
        /// Loaded once, so SchülerCount in each item and the merge reassignment work only on this
        /// snapshot; pupils added later are not seen.
        /// </summary>
        private readonly Schüler[] schülers;
        private readonly ICommand commandZusammenführen;
        
        public KrankenkasseÜbersichtViewModel(ViewModel owner, BasisItemContext context, IDialogService dialogService) 
            : base(owner)
        {
            this.context = context;
			using (var transaction = context.BeginTransaction())
			{
                schülers = transaction.Query<Schüler>().Where(k => k.Krankenkasse != null).ToArray();
                
				krankenkassen = new ObservableCollection<SelectableViewModel<KrankenkasseViewModel>>(transaction.Query<Krankenkasse>().ToList().
                                                Select(k =>
                                                        {
                                                            var viewModel = new SelectableViewModel<KrankenkasseViewModel>(this, new KrankenkasseViewModel(this, k, schülers));
                                                            // The handler reads the krankenkassen field only
                                                            // when the event fires, and by then the constructor
                                                            // has assigned it.
                                                            k.Deleted += (sender, e) => krankenkassen.Remove(viewModel);
                                                            return viewModel;
                                                        }));
                view = krankenkassen.ToView(ks => ks.OrderBy(k => k.Item.Krankenkasse.Name1));
            }
            // Delete orphan krankenkassen
            int hits = 0;
			// ToArray copies the orphans first, because each Delete raises Deleted and removes an
			// entry from krankenkassen, which would break a live enumeration.
			foreach (var krankenkasse in krankenkassen.Select(sel => sel.Item).Where(v => v.SchülerCount == 0).Select(v => v.Krankenkasse).ToArray())
            {
                hits++;
                krankenkasse.Delete();
            }
            // The save and the notice happen only when at least one orphan was deleted.
            if (hits > 0)
			{
				context.Save();
			    dialogService.ShowMessageBox(
			        "Verwaiste Krankenkassendatensätze wurden gelöscht.",
			        "Hinweis",
			        MessageBoxButton.OK,
			        MessageBoxImage.Information,
			        MessageBoxResult.None,
			        MessageBoxOptions.None);
			}
			commandZusammenführen = new RelayCommand(
			    p =>
			    {
			        // The selected insurers are sorted by Name1, and with fewer than two nothing
			        // happens. Example: selecting Beta and Alpha creates a new insurer named
			        // Alpha, moves the pupils of both to it, deletes both originals and adds the
			        // new one to the list.
			        var selected = krankenkassen.Where(sel => sel.IsSelected).Select(sel => sel.Item.Krankenkasse).OrderBy(k => k.Name1).ToArray();
			        if (selected.Length > 1)
			        {
			            // merge
			            var mergedKrankenkasse = context.Create<Krankenkasse>();
			            // This handler lets the merged insurer leave the list if it is deleted
			            // later. It finds its wrapper by model because no wrapper variable exists
			            // yet.
			            mergedKrankenkasse.Deleted += (sender, e) 
							=> krankenkassen.Remove(krankenkassen.FirstOrDefault(k => k.Item.Model == mergedKrankenkasse));
			            mergedKrankenkasse.Name1 = selected[0].Name1;
			            foreach (var krankenkasse in selected)
			            {
			                foreach (var sch in schülers.Where(s => s.Krankenkasse == krankenkasse))
			                {
			                    sch.Krankenkasse = mergedKrankenkasse;
			                }
			                // Nothing is saved here, so the merge stays as pending changes in the
			                // context.
			                krankenkasse.Delete();
			            }
			            krankenkassen.Add(new SelectableViewModel<KrankenkasseViewModel>(this, new KrankenkasseViewModel(this, mergedKrankenkasse, schülers)));
			        }
			    });
        }

        public System.Collections.Generic.IEnumerable<SelectableViewModel<KrankenkasseViewModel>> Krankenkassen
        {
            get { return view; }
        }

        public ICommand CommandZusammenführen
        {
            get { return commandZusammenführen; }
        }
    }
}
