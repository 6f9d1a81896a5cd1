/*
 * Supplies the rows of the teacher-movement list grid. UpdateItemsSource queries LehrerBewegung by
 * the selected school year and departure partition, orders the results by name and fills the grid
 * with one row per record. isFetched caches that result, and setting either selection clears it so
 * the next UpdateItemsSource queries again. ForceUpdateItemsSource always queries.
 */
using System;
using RenriNex.ViewModels;
using System.ComponentModel;
using RenriNex.Remoting.Server;
using System.Linq;
using System.Linq.Expressions;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	public class LehrerBewegungFilter : ListeFilter, INotifyPropertyChanged
	{
		private readonly ViewModel owner;
		private readonly GridControlModel gridControl;
		private readonly BasisItemContext context;
		/// <summary>
		/// True while the grid holds the result for the current selections.
		/// </summary>
		private bool isFetched;

		private int? selectedSchuljahr;
		/// <summary>
		/// Starts at false, so initially only teachers without an Abgangsdatum are listed.
		/// </summary>
		private bool? selectedAbgegangenPartition = false;

		public LehrerBewegungFilter(ViewModel owner, BasisItemContext context, Listenlayout layout, ListenlayoutWorkflowArgs args)
		{
			this.owner = owner;
			this.context = context;
			this.gridControl = new GridControlModel(owner, context, layout);
			this.selectedSchuljahr = context.Schule.LaufendesSchuljahr;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public override GridControlModel GridControl => gridControl;

		[Remote]
		public int? SelectedSchuljahr
		{
			get => selectedSchuljahr;
			set
			{
				selectedSchuljahr = value;
				isFetched = false;
				// Only this setter raises PropertyChanged; SelectedAbgegangenPartition just clears
				// the cache.
				PropertyChanged.Raise(this, () => SelectedSchuljahr);
			}
		}

		[Remote]
		public bool? SelectedAbgegangenPartition
		{
			get => selectedAbgegangenPartition;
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
				isFetched = true;
				using (var transaction = context.BeginTransaction())
				{
					var bewegungs = transaction.Query<LehrerBewegung>();
					// A null school year selects former teachers through WhereEhemalig; otherwise
					// the year must match exactly.
					bewegungs = selectedSchuljahr == null ? bewegungs.WhereEhemalig(transaction) : bewegungs.Where(bew => bew.Schuljahr == selectedSchuljahr);
					// Null applies no departure filter; true keeps teachers with an Abgangsdatum,
					// false those without one.
					if (selectedAbgegangenPartition != null)
						bewegungs = selectedAbgegangenPartition.Value ? bewegungs.Where(bew => bew.Lehrer.Abgangsdatum != null) : bewegungs.Where(bew => bew.Lehrer.Abgangsdatum == null);

					// ToArray runs the query inside the transaction with Lehrer and Adresse
					// fetched; rows are then built in memory.
					gridControl.ItemsSource = bewegungs
						.OrderBy(bew => bew.Lehrer.Name)
						.ThenBy(bew => bew.Lehrer.Vorname)
						.Fetch(bew => bew.Lehrer).ThenFetch(l => l.Adresse)
						.ToArray()
						.Select(CreateRow)
						.ToList();
				}
			}
		}

		/// <summary>
		/// The row receives two factories, creating a LehrerBewegungValueViewModel and a
		/// LehrerBewegungViewModel for that row.
		/// </summary>
		private GridRowViewModel CreateRow(LehrerBewegung bew)
		{
			return new GridRowViewModel(owner,
				row => new LehrerBewegungValueViewModel(row, bew),
				row => new LehrerBewegungViewModel(row, bew));
		}
	}
}
