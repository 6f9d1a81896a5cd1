using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>
  /// Die nicht versetzten Schüler einer Klasse beim Weiterführen ins nächste Schuljahr.
  /// </summary>
  public class KlasseNichtVersetzung
  {
    readonly ObservableCollection<SchülerNichtVersetzung> schülerNichtVersetzungen = new ObservableCollection<SchülerNichtVersetzung>();

    internal KlasseNichtVersetzung(NichtVersetzung nichtVersetzung, Klasse klasse)
    {
      NichtVersetzung = nichtVersetzung;
      Klasse = klasse;
    }

    public NichtVersetzung NichtVersetzung { get; private set; }

    [Remote(Fetch = true)]
    public Klasse Klasse { get; private set; }

    [Remote(Fetch = true)]
    public IEnumerable<SchülerNichtVersetzung> SchülerNichtVersetzungen { get { return schülerNichtVersetzungen; } }

    /// <summary>Die aktuellen Schüler der Klasse, die noch nicht als nicht versetzt eingetragen sind.</summary>
    public IEnumerable<Schüler> SchülerCandidates
    {
      get
      {
        return Klasse.SchülerBewegungenAktuell.Select(bew => bew.Schüler)
          .Where(schüler => schülerNichtVersetzungen.All(snv => snv.Schüler != schüler))
          .ToList();
      }
    }

    /// <summary>Trägt einen weiteren Schüler der Klasse als nicht versetzt ein.</summary>
    public SchülerNichtVersetzung Add()
    {
      var schülerNichtVersetzung = new SchülerNichtVersetzung(this);
      schülerNichtVersetzungen.Add(schülerNichtVersetzung);
      UpdateSchülerCandidates();
      return schülerNichtVersetzung;
    }

    public void Remove(SchülerNichtVersetzung schülerNichtVersetzung)
    {
      schülerNichtVersetzungen.Remove(schülerNichtVersetzung);
      UpdateSchülerCandidates();
    }

    public SchülerNichtVersetzung FindSchülerNichtVersetzung(Schüler schüler)
    {
      return schülerNichtVersetzungen.FirstOrDefault(snv => snv.Schüler == schüler);
    }

    internal void UpdateSchülerCandidates()
    {
      foreach (var snv in schülerNichtVersetzungen)
        snv.UpdateSchülerCandidates();
    }
  }
}
