/*
 * Footer with two commands. One navigates back through INavigationService; the other moves on to
 * the next page through IGraphEdges. Both services are resolved each time a command runs.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using System.Windows;
using System.Windows.Input;
using RenriNex.Remoting.Server;


namespace RenriNex.ValreRix.Basismodul
{
    public class PrintViewSourceFooterViewModel : ViewViewModel
    {
        public PrintViewSourceFooterViewModel(ViewModel owner) :
            base(owner)
        {
        }

        public ICommand CommandBrowseBack =>
            Store.GetCommand(() => CommandBrowseBack,
                () =>
                {
                    Resolve<INavigationService>().BrowseBack();
                });

        public ICommand CommandDruckvorschau =>
            Store.GetCommand(() => CommandDruckvorschau,
                () =>
                {
                    // Passes null as the argument to BrowseNextPage.
                    Resolve<IGraphEdges>().BrowseNextPage(null);
                });
    }
}
