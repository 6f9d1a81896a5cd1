/*
 * Teacher list step of the statistics export. It shows the context's teachers through
 * LehrerlisteViewModel and, on next page, saves the BasisItemContext before opening the
 * plausibility page.
 */
using System.Data;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
  public class StalaLehrerlisteViewModel: RenriNex.ViewModels.ContentViewModel
  {
    public StalaLehrerlisteViewModel(RenriNex.ViewModels.ViewModel owner): base(owner)
    {
      Content = new LehrerlisteViewModel(this, Resolve<StalaExportContext>().Lehrers);
    }

    public ICommand CommandBrowseBack
      => Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());

    public ICommand CommandNextPage
      => Store.GetCommand(() => CommandNextPage, () =>
                                                 {
                                                   // The save runs before navigation, so edits made in
                                                   // the list are stored whatever the plausibility page
                                                   // then decides.
                                                   Resolve<BasisItemContext>().Save(IsolationLevel.ReadCommitted);
                                                   NavigationContextHelper.BrowseTo<StalaPlausiAnsichtViewModel>(Resolve<INavigationService>());
                                                 });
  }
}
