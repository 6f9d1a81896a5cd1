/*
 * Serves the emergency start page. On construction it loads the current school with its address,
 * and its Notfallmediziner with that person's address, in one read-committed transaction. It then
 * exposes the school as a view model, a search text Q, and commands to search or to move on to the
 * protocol view.
 */
using RenriNex.ViewModels;
using System.Linq;
using System.Windows.Input;
using System.Data;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
    public class NotfallansichtViewModel : ViewViewModel
    {
        public NotfallansichtViewModel(ViewModel owner) : base(owner)
        {
            BasisItemContext context = Resolve<BasisItemContext>();
            using (ItemContextTransaction<BasisItemContext> transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                // The list is not kept; the query runs only to load the school and its related
                // addresses within the transaction.
                transaction.Query<Schule>()
                    .Where(s=>s.Id == context.Schule.Id)
                    .Fetch(s=>s.Adresse)
                    .Fetch(s=>s.Notfallmediziner)
                    .ThenFetch(a=>a.Adresse)
                    .ToList();
            }
        }

        public string Q
        {
            get { return Store.Get(() => Q); }
            set { Store.Set(() => Q, value); }
        }

        public BasisItemViewModel Schule
        {
            get
            {
                return Store.GetConst(() => Schule, () =>
                {
                    return new BasisItemViewModel(this, Resolve<BasisItemContext>().Schule);
                }, null, false);
            }
        }

        public ICommand CommandSuche
        {
            get
            {
                return Store.GetCommand(() => CommandSuche, () =>
                {
                    // The text of Q as it stands when the command runs is copied into new search
                    // arguments.
                    Resolve<INavigationService>().BrowseTo<NotfallSuchergebnisViewModel>(new SucheWorkflowArgs() { Q = Q });
                });
            }
        }

        public ICommand CommandNextPage
        {
            get
            {
                return Store.GetCommand(() => CommandNextPage, () =>
                    {
                        // Opens the protocol view without arguments.
                        Resolve<INavigationService>().BrowseTo<NotfallProtokollansichtViewModel>(null);
                    });
            }
        }
    }
}
