/*
 * Start page of the evaluation area. It offers one command that browses to the list layout
 * selection view model through the resolved navigation service.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(PageWorkflow<>))]
    [DisplayName("Startseite")]
    public class StartseiteAuswertungViewModel : ViewViewModel
    {
        public StartseiteAuswertungViewModel(ViewModel owner)
            : base(owner) { }

         public ICommand GoToSchülerliste
        {
            // Store.GetCommand receives an expression naming this property together with the
            // action, so the command is tied to GoToSchülerliste.
            get { return Store.GetCommand(() => GoToSchülerliste, () => NavigationContextHelper.BrowseTo<ListenlayoutAuswahlViewModel>(Resolve<INavigationService>())); }
        }
	}
}
