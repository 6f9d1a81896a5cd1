/*
 * Builds a sorted list of per-teacher child view models from the given Lehrer entities and
 * declares which of their properties a remote client fetches. The constructor sorts by Name, then
 * Vorname, wraps each entity in a StalaLehrerViewModel owned by this instance and registers itself
 * in Teil mode. EnumRemoteFetchPaths then lists paths into those children and their Abwesenheiten.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
  public class LehrerlisteViewModel: RenriNex.ViewModels.ContentViewModel, IRemoteFetchHint
  {
    public LehrerlisteViewModel(RenriNex.ViewModels.ViewModel owner, IEnumerable<Lehrer> lehrers): base(owner)
    {
      // ToList builds the wrappers once, so every enumeration of Lehrers yields the same child
      // instances. For example, Müller/Bernd sorts after Müller/Anna because equal names fall
      // through to Vorname.
      Lehrers = lehrers
        .OrderBy(l => l.Name)
        .ThenBy(l => l.Vorname)
        .Select(l => new StalaLehrerViewModel(this, l))
        .ToList();

      RegisterInstance(ViewModelMode.Teil);
    }

    public IEnumerable<StalaLehrerViewModel> Lehrers { get; }

    /// <summary>
    /// Each path goes from Lehrers into every element through [], and some go on into each
    /// Abwesenheit. A child property the client needs is only fetched if a matching path is added
    /// here.
    /// </summary>
    public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
    {
      remoteFetchPaths.Add("Lehrers?[].Name");
      remoteFetchPaths.Add("Lehrers?[].Vorname");
      remoteFetchPaths.Add("Lehrers?[].Geschlecht");
      remoteFetchPaths.Add("Lehrers?[].HasPreviousBewegung");
      remoteFetchPaths.Add("Lehrers?[].AnwesendMo");
      remoteFetchPaths.Add("Lehrers?[].AnwesendDi");
      remoteFetchPaths.Add("Lehrers?[].AnwesendMi");
      remoteFetchPaths.Add("Lehrers?[].AnwesendDo");
      remoteFetchPaths.Add("Lehrers?[].AnwesendFr");
      remoteFetchPaths.Add("Lehrers?[].CommandCreatePreviousBewegung");
      remoteFetchPaths.Add("Lehrers?[].CommandDeleteAbwesenheit");
      remoteFetchPaths.Add("Lehrers?[].CommandAddAbwesenheit");
      remoteFetchPaths.Add("Lehrers?[].Abwesenheiten[].Grund");
      remoteFetchPaths.Add("Lehrers?[].Abwesenheiten[].VonDatum");
      remoteFetchPaths.Add("Lehrers?[].Abwesenheiten[].BisDatum");
      remoteFetchPaths.Add("Lehrers?[].Abwesenheiten[].Tage");
      remoteFetchPaths.Add("Lehrers?[].Abwesenheiten[].TageRelevant");
    }
  }
}
