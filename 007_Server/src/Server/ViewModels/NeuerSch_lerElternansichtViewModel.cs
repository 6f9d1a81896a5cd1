/*
 * Shows the parents view for a person named by the navigation arguments, or navigates straight
 * back when that person cannot be found.
 */
using System.Windows.Input;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class NeuerSchülerElternansichtViewModel : ContentViewModel
    {
        public NeuerSchülerElternansichtViewModel(ViewModel owner, ItemReferenceArgs args) : base(owner)
        {
            // The lookup runs inside a transaction that lasts only for construction. If no
            // ErzbPerson matches the reference, Content stays unset and navigation returns to the
            // previous page.
            using (var tx = this.Resolve<BasisItemContext>().BeginTransaction())
            {
                var erzbPerson = tx.GetItem<ErzbPerson>(args.GetReference());
                if (erzbPerson != null)
                {
                    this.Content = new ElternansichtViewModel(this, erzbPerson, ViewModelMode.Teil);
                }
                else
                {
                    this.Resolve<INavigationService>().BrowseBack();
                }
            }
        }

        public ICommand CommandBrowseBack
        {
            get
            {
                return this.Store.GetCommand(() => this.CommandBrowseBack, () =>
                {
                    this.Resolve<INavigationService>().BrowseBack();
                });
            }
        }
    }
}
