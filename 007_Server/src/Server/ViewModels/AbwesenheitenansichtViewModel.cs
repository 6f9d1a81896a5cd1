/*
 * Builds a per-teacher absence overview. It loads LehrerBewegung records once in a read-committed
 * transaction, either the given ids or, when none are given, all of the school year, and fetches
 * each teacher and their movements eagerly. From these it creates one
 * LehrerAbwesenheitslisteViewModel per record, sorted by surname and first name, for the filter's
 * current period. Whenever the filter's Zeitraum changes, the lists are rebuilt from the same
 * loaded records without querying again.
 */
using RenriNex.Ambassador.Platform;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>))]
    [AclWorkflow("LehrerLesen", Aendern = "LehrerAendern")]
    public class AbwesenheitenansichtViewModel : ViewViewModel
    {
        private readonly BasisItemContext context;
        /// <summary>
        /// Materialized with ToList inside the transaction so it can be enumerated again after the
        /// transaction ends.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<LehrerBewegung> bewegungen;

        public AbwesenheitenansichtViewModel(ViewModel owner, IdsWorkflowArgs args) : base(owner)
        {
            context = Resolve<BasisItemContext>();
            using (var contextTransaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                var ids = args.GetIds();
                // An empty id list selects every teacher movement of the school year rather than
                // none.
                bewegungen = ids.Count() == 0
                    ? BasisItemContextTransaction.QueryLehrerBewegungenAlleDesSchuljahres(contextTransaction).Fetch(bew => bew.Lehrer).ThenFetchMany(l => l.LehrerBewegungen).ToList()
                    : contextTransaction.Query<LehrerBewegung>().Where(bew => ids.Contains(bew.Id)).Fetch(bew => bew.Lehrer).ThenFetchMany(l => l.LehrerBewegungen).ToList();
            }
            // Filter must exist before the first build, because each list reads Filter.Zeitraum.
            Filter = new AbwesenheitenFilterViewModel(this);
            Filter.ZeitraumChanged += (sender, e) => UpdateLehrerAbwesenheitslisten();
            UpdateLehrerAbwesenheitslisten();
            CommandClose = new RelayCommand(p => Resolve<INavigationService>().BrowseBack());
            CommandSave = new RelayCommand(p => Resolve<SaveBehaviorProvider>().SaveBehavior.Save());
        }

        [Remote(Fetch = true)]
        public System.Windows.Input.ICommand CommandClose { get; }

        [Remote(Fetch = true)]
        public System.Windows.Input.ICommand CommandSave { get; }

        [Remote(Fetch = true)]
        public AbwesenheitenFilterViewModel Filter { get; }

        [Remote(Fetch = true)]
        public System.Collections.Generic.IEnumerable<LehrerAbwesenheitslisteViewModel> LehrerAbwesenheitslisten { get; set; }

        private void UpdateLehrerAbwesenheitslisten()
        {
            // Each rebuild replaces the whole collection with new view models, so the change is
            // announced explicitly below.
            LehrerAbwesenheitslisten = bewegungen.OrderBy(bew => bew.Lehrer.Name).ThenBy(bew => bew.Lehrer.Vorname).Select(bew => new LehrerAbwesenheitslisteViewModel(this, bew, Filter.Zeitraum)).ToList();
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(LehrerAbwesenheitslisten)));
        }
    }
}
