/*
 * One pupil's entry in a class's non-promotion list, together with the choices offered for it. The
 * constructor derives target class choices and a default target from the next school year at the
 * same Stufe, loads the non-promotion kinds with a default, then copies the owner's pupil
 * candidates and selects the first one. Afterwards the owner's candidate list drives
 * UpdateSchülerCandidates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
  public class SchülerNichtVersetzung : IRemoteFetchHint
  {
    #region ctor
    
    internal SchülerNichtVersetzung(KlasseNichtVersetzung klasseNichtVersetzung)
    {
      this.klasseNichtVersetzung=klasseNichtVersetzung;
      sourceKlasse=klasseNichtVersetzung.Klasse;
      context=sourceKlasse.Context;

      // These are all the classes the owner was given, not only the current year's. The candidate
      // query below is deferred, so it runs again over this list each time TargetKlasseCandidates
      // is enumerated.
      var klassen=klasseNichtVersetzung.NichtVersetzung.Klassen;

      // die möglichen Zielklassen reduzieren wir auf die des nächsten Schuljahres
      TargetKlasseCandidates=klassen.Where(klasse =>
        klasse.Schuljahr.Value==sourceKlasse.Schuljahr.Value + 1 && klasse.Stufe==sourceKlasse.Stufe
      );

      // die Parallelklasse bevorzugen wir als Zielklasse
      TargetKlasse=klassen.
        FirstOrDefault(klasse => 
          klasse.Schuljahr.Value==sourceKlasse.Schuljahr.Value+1 && klasse.Stufe==sourceKlasse.Stufe && klasse.Parallelkennung==sourceKlasse.Parallelkennung
          );
      // When next year has no parallel class, the first class of the same Stufe is taken instead;
      // for example, source 3b falls back to 3a. TargetKlasse stays null if next year has no such
      // class.
      if (TargetKlasse==null)
      {
        TargetKlasse=klassen.
          FirstOrDefault(klasse => klasse.Schuljahr.Value==sourceKlasse.Schuljahr.Value+1 && klasse.Stufe==sourceKlasse.Stufe
          );
      }
      NichtVersetzungsartCandidates=WeiterführenContext.GetNichtVersetzungsartCandidates(context, sourceKlasse.Stufe);

      NichtVersetzungsart=WeiterführenContext.GetNichtVersetzungsartNichtVersetzt(context);

      // The default pupil is written to the field, bypassing the setter, so the owner is told
      // explicitly. With no candidates, Schüler stays null and the owner is not called.
      UpdateSchülerCandidates();
      if (schülerCandidates.Count>0)
      {
        schüler=schülerCandidates[0];
        klasseNichtVersetzung.UpdateSchülerCandidates();
      }
    }

    #endregion ctor



    #region public core members

    readonly KlasseNichtVersetzung klasseNichtVersetzung;
    readonly Klasse sourceKlasse;
    readonly BasisItemContext context;
    private Schüler schüler;

    [Remote(Fetch=true)]
    public Schüler Schüler { get=> schüler; set 
    { 
      // Only a real change notifies the owner, so assigning the same pupil again does nothing.
      if (schüler != value) { schüler = value; klasseNichtVersetzung.UpdateSchülerCandidates(); } 
    } }
    readonly SortableObservableCollection<Schüler> schülerCandidates=new SortableObservableCollection<Schüler>();
    [Remote(Fetch=true)]
    public IEnumerable<Schüler> SchülerCandidates { get { return schülerCandidates; } }
    [Remote(Fetch=true)]
    public Klasse TargetKlasse { get; set; }
    [Remote(Fetch=true)]
    public IEnumerable<Klasse> TargetKlasseCandidates { get; private set; }
    [Remote(Fetch=true)]
    public StammdatenEintrag NichtVersetzungsart { get; set; }
    [Remote(Fetch=true)]
    public IEnumerable<StammdatenEintrag> NichtVersetzungsartCandidates { get; private set; }
 

    public void Delete()
    {
      klasseNichtVersetzung.Remove(this);
    }
    #endregion public core members

    #region internal core members

    /// <summary>
    /// Keeps the chosen pupil even when the owner no longer offers it, and drops any other
    /// candidate the owner no longer offers. It then appends the owner's new candidates at the end.
    /// The first loop runs over a copy because the collection is changed inside it.
    /// </summary>
    internal void UpdateSchülerCandidates()
    {
      foreach (var schülerCand in schülerCandidates.ToArray())
      {
        if (schülerCand != Schüler && !klasseNichtVersetzung.SchülerCandidates.Contains(schülerCand))
        {
          schülerCandidates.Remove(schülerCand);
        }
      }
      foreach (var schülerCand in klasseNichtVersetzung.SchülerCandidates)
      {
        if (!schülerCandidates.Contains(schülerCand)) { schülerCandidates.Add(schülerCand); }
      }
    }

    #endregion internal core members

    #region IRemoteFetchHint Members

    /// <summary>
    /// Each path names the display property to fetch with a member, and [] applies it to every
    /// element of a collection.
    /// </summary>
    public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
    {
      remoteFetchPaths.Add("Schüler.PersonInfoNameVorname");
      remoteFetchPaths.Add("SchülerCandidates[].PersonInfoNameVorname");
      remoteFetchPaths.Add("TargetKlasse.KlasseDisplayLabel");
      remoteFetchPaths.Add("TargetKlasseCandidates[].KlasseDisplayLabel");
      remoteFetchPaths.Add("NichtVersetzungsart.Bezeichnung");
      remoteFetchPaths.Add("NichtVersetzungsartCandidates[].Bezeichnung");
    }
    #endregion
  }
}
