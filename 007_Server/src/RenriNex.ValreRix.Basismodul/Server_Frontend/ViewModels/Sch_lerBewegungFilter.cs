/*
 * A list filter for SchülerBewegung records. It holds the selection criteria (Schuljahr,
 * Klassenstufen, Klasse partition, Abgegangen partition). UpdateItemsSource queries the matching
 * records in one transaction, preloads related Schüler and guardian data in batches, and wraps
 * each record in a GridRowViewModel for the grid. The isFetched flag caches the result: every
 * criterion setter clears it so the next UpdateItemsSource reloads, and ForceUpdateItemsSource
 * clears it directly. Changing Schuljahr or Klassenstufe also drops the chosen Klasse partition.
 */
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using LinqKit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
  public class SchülerBewegungFilter : ListeFilter, INotifyPropertyChanged
  {
    private readonly ViewModel owner;

    private readonly GridControlModel gridControl;

    private readonly BasisItemContext context;

    /// <summary>
    /// True once the grid holds rows for the current criteria; UpdateItemsSource does nothing while
    /// it is set.
    /// </summary>
    private bool isFetched;

    private int? selectedSchuljahr;

    private IEnumerable<Klassenstufe> selectedKlassenstufe;

    private KlassePartition selectedKlassePartition;

    /// <summary>
    /// Starts as false rather than null and is passed as is to WhereAbgegangenePartition.
    /// </summary>
    private bool? selectedAbgegangenPartition = false;

    public SchülerBewegungFilter(ViewModel owner, BasisItemContext context, Listenlayout layout, ListenlayoutWorkflowArgs args)
    {
      this.owner = owner;
      this.context = context;

      this.gridControl = new GridControlModel(owner, context, layout);

      // The defaults are the school's current Schuljahr and Klassenstufen Eins to Vier.
      selectedSchuljahr = context.Schule.LaufendesSchuljahr;
      selectedKlassenstufe =
        new List<Klassenstufe>()
        {
          Klassenstufe.Eins,
          Klassenstufe.Zwei,
          Klassenstufe.Drei,
          Klassenstufe.Vier
        };

      using (var transaction = context.BeginTransaction())
      {
        // Candidate partitions come from all Klassen, newest Schuljahr first, over eleven years.
        // If the current Schuljahr is n, the years run from n down to n-10. Calling .Value throws
        // when LaufendesSchuljahr is null.
        var klassenPartitions =
          KlassePartition.FromKlassen(
            transaction.Query<Klasse>()
            .OrderByDescending(k => k.Schuljahr)
            .ThenBy(k => k.Stufe)
            .ThenBy(k => k.Parallelkennung),
            Enumerable.Range(0, 11)
            .Select(i => context.Schule.LaufendesSchuljahr.Value - i),
            context.Schule);

        // When the args name a partition found among the candidates, it is preselected and
        // Klassenstufe widens from the four defaults to Klassenstufe.All. A null result keeps the
        // defaults.
        this.selectedKlassePartition = KlassePartition.FromArgsString(klassenPartitions, args.KlassePartition);
        if (this.selectedKlassePartition != null)
        {
          selectedKlassenstufe = Klassenstufe.All;
        }
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public override GridControlModel GridControl
    {
      get { return this.gridControl; }
    }

    [Remote]
    public int? SelectedSchuljahr
    {
      get
      {
        return selectedSchuljahr;
      }
      set
      {
        selectedSchuljahr = value;
        isFetched = false;
        // A partition chosen earlier is discarded whenever the year changes.
        selectedKlassePartition = null;
        // Only the Schuljahr and Klassenstufe setters raise PropertyChanged; the two partition
        // setters do not.
        SafeHelper.Raise(PropertyChanged, this, () => SelectedSchuljahr);
      }
    }

    [Remote]
    public IEnumerable<Klassenstufe> SelectedKlassenstufe
    {
      get
      {
        return selectedKlassenstufe;
      }
      set
      {
        selectedKlassenstufe = value;
        isFetched = false;
        selectedKlassePartition = null;
        SafeHelper.Raise(PropertyChanged, this, () => SelectedKlassenstufe);
      }
    }

    [Remote]
    public KlassePartition SelectedKlassePartition
    {
      get
      {
        return selectedKlassePartition;
      }
      set
      {
        selectedKlassePartition = value;
        isFetched = false;
      }
    }

    [Remote]
    public bool? SelectedAbgegangenPartition
    {
      get
      {
        return selectedAbgegangenPartition;
      }
      set
      {
        selectedAbgegangenPartition = value;
        isFetched = false;
      }
    }

    public override void ForceUpdateItemsSource()
    {
      isFetched = false;
      UpdateItemsSource();
    }

    public override void UpdateItemsSource()
    {
      if (!isFetched)
      {
        // The flag is set before querying. If the query throws, it stays true, and nothing reloads
        // until a setter or ForceUpdateItemsSource clears it.
        isFetched = true;
        using (var transaction = context.BeginTransaction())
        {
          // The records are sorted by the Schüler's Name, then Vorname, with Klasse and Schüler
          // loaded in the same query.
          var bewegungs =
            transaction.Query<SchülerBewegung>()
              .WhereSchuljahrParitition(selectedSchuljahr, transaction)
              .WhereKlassenstufe(selectedKlassenstufe)
              .WhereKlassePartition(selectedKlassePartition)
              .WhereAbgegangenePartition(selectedAbgegangenPartition)
              .OrderBy(bew => bew.Schüler.Name)
              .ThenBy(bew => bew.Schüler.Vorname)
              .Fetch<SchülerBewegung, Klasse>(bew => bew.Klasse)
              .Fetch<SchülerBewegung, Schüler>(bew => bew.Schüler)
              .ToArray();

          // Schüler are not deduplicated, so a Schüler with several matching records appears
          // several times here and in the id chunks below.
          var schülers =
            bewegungs
              .Select(bew => bew.Schüler)
              .ToArray();

          // Ids go in chunks of 1000, so 2500 ids make chunks of 1000, 1000 and 500. Each chunk
          // runs three separate queries: the single references plus BisherigeSchulen, then
          // SchullaufbahnsIntern, then SchülerBewegungen with their Klasse. Their results are not
          // assigned.
          foreach(var schülerIds in schülers.Select(s => s.Id).ToArray().Chunk(1000))
          {
            transaction.Query<Schüler>().Where(s => schülerIds.Contains(s.Id))
              .Fetch(s => s.Adresse)
              .Fetch(s => s.Mutter)
              .Fetch(s => s.Vater)
              .Fetch(s => s.Sonstige)
              .Fetch(s => s.PersonNotiz)
              .Fetch(s => s.Arzt)
              .Fetch(s => s.Krankenkasse)
              .FetchMany(s => s.BisherigeSchulen)
            .ToArray();

            transaction.Query<Schüler>().Where(s => schülerIds.Contains(s.Id))
              .FetchMany(s => s.SchullaufbahnsIntern)
              .ToArray();

            transaction.Query<Schüler>().Where(s => schülerIds.Contains(s.Id))
              .FetchMany(s => s.SchülerBewegungen)
              .ThenFetch<Schüler, SchülerBewegung, Klasse>(bew => bew.Klasse)
              .ToArray();
          }

          // Mutter, Vater and Sonstige of all Schüler are gathered with nulls dropped and ids made
          // distinct. They are then chunked by 1000, and their Adresse and FotoBitmap are loaded.
          foreach (var erzbPersonIds in schülers.SelectMany(s => new[] { s.Mutter, s.Vater, s.Sonstige }).Where(e => e != null).Select(e => e.Id).Distinct().ToArray().Chunk(1000))
          {
            transaction.Query<ErzbPerson>().Where(e => erzbPersonIds.Contains(e.Id))
              .Fetch(e => e.Adresse)
              .Fetch(e => e.FotoBitmap)
              .ToArray();
          }
          
          // Each record becomes one row, built from a value factory and a view-model factory that
          // both use that record.
          gridControl.ItemsSource = bewegungs.Select(bew => new GridRowViewModel(
            owner,
            row => new SchülerBewegungValueViewModel(row, bew),
            row => new SchülerBewegungViewModel(row, bew))).ToList();
        }

        // The selection is cleared after every reload, once the transaction has been disposed.
        gridControl.ClearSelection();
      }
    }
  }
}
