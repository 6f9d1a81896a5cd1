/*
 * Base class for plausibility-check pages: a derived class supplies Check, which yields the
 * problems found, and Save, which stores edits. CheckPlausi runs once through Delay after
 * construction and again after each save from CommandNextPage. Each run publishes at most the
 * first 20 results as Fehlers. It moves to the next page only when warnings and errors are each
 * absent or ignored through the matching flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
  public abstract class PlausiAnsichtViewModel: RenriNex.ViewModels.ViewViewModel
  {
    [Remote(Fetch = true)]
    public IEnumerable<PlausiFehlerViewModel> Fehlers { get; set; } = new PlausiFehlerViewModel[0];

    [Remote(Fetch = true)]
    public bool IsWarnungenIgnorieren { get; set; }

    [Remote(Fetch = true)]
    public bool IsFehlerIgnorieren { get; set; }

    public PlausiAnsichtViewModel(RenriNex.ViewModels.ViewModel owner): base(owner)
    {
      // The first check is handed to Delay instead of being called here, because the abstract
      // Check belongs to a derived class whose constructor body has not run yet at this point.
      Delay(() => CheckPlausi());
    }

    [Remote(Fetch = true)]
    public ICommand CommandBrowseBack
      => Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());

    [Remote(Fetch = true)]
    public ICommand CommandNextPage
      => Store.GetCommand(() => CommandNextPage, () =>
                                                 {
                                                   // Save runs before CheckPlausi, so edits are stored
                                                   // even when the check then keeps the user on this
                                                   // page.
                                                   Save();
                                                   CheckPlausi();
                                                 });

    [Remote(Fetch = true)]
    public ICommand CommandSave
      => Store.GetCommand(() => CommandSave, () => Save());

    protected abstract IEnumerable<PlausiFehlerViewModel> Check();
    protected abstract void Save();

    void CheckPlausi()
    {
      // The full list is kept for counting while only the first 20 entries go to Fehlers. For
      // example, 35 results show 20, but all 35 still count toward blocking navigation.
      var alleFehlers = Check().ToList();
      Fehlers = alleFehlers.Take(20).ToList();
      // Fehlers is an auto-property whose setter raises no notification, so the change is
      // announced explicitly here.
      RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Fehlers)));

      // Both nested conditions must pass: warnings are ignored or absent, and errors are ignored
      // or absent. For example, one warning, no errors and IsWarnungenIgnorieren set moves on,
      // while a single error with IsFehlerIgnorieren unset stays.
      if (IsWarnungenIgnorieren || alleFehlers.Count(plausiFehler => plausiFehler.FehlerTyp == PlausiFehlerTyp.Warnung) == 0 || IsWarnungenIgnorieren)
        if (IsFehlerIgnorieren || alleFehlers.Count(plausiFehler => plausiFehler.FehlerTyp == PlausiFehlerTyp.Fehler) == 0 || IsFehlerIgnorieren)
          Resolve<IGraphEdges>().BrowseNextPage();
    }
  }
}
