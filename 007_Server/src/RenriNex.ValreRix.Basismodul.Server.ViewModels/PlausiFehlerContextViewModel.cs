/*
 * Shows the view belonging to one plausibility finding and registers the finding's item for that
 * view to resolve. Before resolving fehler.Ansicht, it checks the user's right for four groups of
 * view types. If the matching right is not exactly true, it clears Content, shows a notice and
 * stops. Any other view type is resolved without a rights check.
 */
namespace RenriNex.ValreRix.Basismodul
{
  public class PlausiFehlerContextViewModel: RenriNex.ViewModels.ContentViewModel
  {
    public PlausiFehlerContextViewModel(RenriNex.ViewModels.ViewModel owner, PlausiFehler fehler): base(owner)
    {
      // The item is registered under its runtime type, so the view resolved below can obtain it by
      // that type. A null Item throws here, before any rights check.
      RegisterInstance(fehler.Item.GetType(), fehler.Item);

      RegisterInstance(ViewModelMode.Teil);

      // Both teacher view types share the AclLehrerAendern right. Only an exact true passes the !=
      // true test; anything else shows the notice.
      if ((fehler.Ansicht == typeof(LehrerBewegungansichtViewModel) || fehler.Ansicht == typeof(LehrerlisteViewModel)) && Resolve<UserSessionState>().User.AclLehrerAendern != true)
      {
        Content = null;
        Resolve<ValreRix.Platform.IDialogService>().ShowMessageBox("Sie haben keine Berechtigung für diesen Bereich.", "Hinweis", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        return;
      }

      if (fehler.Ansicht == typeof(SchülerBewegungansichtViewModel) && Resolve<UserSessionState>().User.AclSchuelerAendern != true)
      {
        Content = null;
        Resolve<ValreRix.Platform.IDialogService>().ShowMessageBox("Sie haben keine Berechtigung für diesen Bereich.", "Hinweis", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        return;
      }

      if (fehler.Ansicht == typeof(KlasseneinteilungAnsichtViewModel) && Resolve<UserSessionState>().User.AclSchuelerEinteilen != true)
      {
        Content = null;
        Resolve<ValreRix.Platform.IDialogService>().ShowMessageBox("Sie haben keine Berechtigung für diesen Bereich.", "Hinweis", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        return;
      }

      if (fehler.Ansicht == typeof(SchulansichtViewModel) && Resolve<UserSessionState>().User.AclSchuleAendern != true)
      {
        Content = null;
        Resolve<ValreRix.Platform.IDialogService>().ShowMessageBox("Sie haben keine Berechtigung für diesen Bereich.", "Hinweis", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        return;
      }

      // Resolve with a Type yields an object, and the cast throws if it is not a ViewModel.
      Content = (RenriNex.ViewModels.ViewModel)Resolve(fehler.Ansicht);
    }
  }
}
