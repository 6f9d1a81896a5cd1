/*
 * Builds the non-promotion overview for the current school year. The constructor keeps the full
 * class list, creates one KlasseNichtVersetzung for each current-year class except applicant
 * classes, and sorts them by the classes' own ordering. Looking up a pupil walks these entries in
 * that order.
 */
using RenriNex.Remoting.Server;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
  public class NichtVersetzung
  {
    #region ctor
    
    public NichtVersetzung(BasisItemContext context, IEnumerable<Klasse> klassen)
    {
      // This is assigned before the loop because the per-class entries created there receive this
      // instance and can read Klassen while KlasseNichtVersetzungen is still unset.
      this.klassen=klassen;

      var klasseNichtVersetzungen=new List<KlasseNichtVersetzung>();
      foreach (var klasse in klassen.Where(k=>k.Schuljahr==context.Schule.LaufendesSchuljahr))
      {
        if (klasse.Stufe == Klassenstufe.Bewerber) { continue; }
        klasseNichtVersetzungen.Add(new KlasseNichtVersetzung(this, klasse));
      }

      // Klasse must implement the non-generic IComparable for this cast to work.
      klasseNichtVersetzungen.Sort((knv1, knv2) => ((IComparable)knv1.Klasse).CompareTo(knv2.Klasse));

      KlasseNichtVersetzungen=klasseNichtVersetzungen;
    }
    
    #endregion ctor


    #region public core members

    private readonly IEnumerable<Klasse> klassen;
    public IEnumerable<Klasse> Klassen { get { return klassen; } }
    [Remote]
    public IEnumerable<KlasseNichtVersetzung> KlasseNichtVersetzungen { get; private set; }

    /// <summary>
    /// Returns the first entry found in sorted class order, or null when no class holds the pupil.
    /// </summary>
    public SchülerNichtVersetzung FindSchülerNichtVersetzung(Schüler schüler)
    {
      foreach (var kNV in KlasseNichtVersetzungen)
      {
        var snV=kNV.FindSchülerNichtVersetzung(schüler);
        if (snV!=null) { return snV; }
      }
      return null;
    }

    #endregion public core members
  }
}
