/*
 * Recipient filter over LehrerBewegung records, selecting by school year and partition or by an
 * explicit list of ids. Every setter that changes one of these criteria clears isFetched.
 * GetItemsSource and GetIds both call Fetch before reading lehrerBewegungen.
 */
using RenriNex.Entities;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace RenriNex.ValreRix.Basismodul
{
	public partial class FormularLehrerBewegungFilter : FormularFilter, INotifyPropertyChanged
	{
		private readonly BasisItemContext context;
		private bool isFetched;
		private int? selectedSchuljahr;
		/// <summary>
		/// Defaults to false; the constructor sets it to null when explicit ids are passed in.
		/// </summary>
		private bool? selectedAbgegangenPartition = false;
		private bool useExtendedFilter;

		private IEnumerable<int> extendedFilter = Array.Empty<int>();
		private LehrerBewegung[] lehrerBewegungen = Array.Empty<LehrerBewegung>();

		public FormularLehrerBewegungFilter(BasisItemContext context, FormularEditorWorkflowArgs args)
		{
			this.context = context;
			this.selectedSchuljahr = context.Schule.LaufendesSchuljahr;
			// Ids arrive joined with semicolons, e.g. "12;7" becomes [12, 7]. An empty or
			// non-numeric segment makes Int32.Parse throw. Explicit ids switch on the extended
			// filter and reset the partition to null.
			if (args.EmpfängerIds != null)
			{
				UseExtendedFilter = true;
				selectedAbgegangenPartition = null;
				ExtendedFilter = args.EmpfängerIds.Split(";".ToCharArray()).Select(id => Int32.Parse(id)).ToArray();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[Remote]
		public int? SelectedSchuljahr
		{
			get => selectedSchuljahr;
			set
			{
				selectedSchuljahr = value;
				isFetched = false;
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

		public bool UseExtendedFilter
		{
			get => useExtendedFilter;
			set => useExtendedFilter = value;
		}

		public override IEnumerable<int> ExtendedFilter
		{
			get { return extendedFilter; }
			set
			{
				extendedFilter = value;
				isFetched = false;
			}
		}

		public override object[] GetItemsSource(IEnumerable<string> fields)
		{
			this.Fetch();
			// Each fetched record is wrapped in a PersonEmpfänger, in the order of
			// lehrerBewegungen.
			object[] source = lehrerBewegungen.Select(bew => new PersonEmpfänger(bew)).ToArray();
			return source;
		}

		public override int[] GetIds()
		{
			this.Fetch();
			return lehrerBewegungen.Select(bew => bew.Id).ToArray();
		}

		public override ListeFilter CreateListeFilter(ViewModel owner)
		{
			// Loads the "Lehrerexport" list layout for LehrerBewegung. The new
			// LehrerBewegungFilter receives this filter's current school year and partition, so
			// the list starts with the same selection.
			Listenlayout layout = new ListenlayoutStorageService(owner, owner.Resolve<RenriNex.Entities.ItemPersistenceService<BasisItemContext>>(),
				owner.Resolve<FileSystemService>(), "LehrerBewegung")
				.Load(new ListenlayoutId(true, "Lehrerexport"));

			return new LehrerBewegungFilter(owner, this.context, layout,
					new ListenlayoutWorkflowArgs()) { SelectedSchuljahr = this.selectedSchuljahr, SelectedAbgegangenPartition = this.selectedAbgegangenPartition };
		}

		public override void SetExtendedFilter(IEnumerable<GridRowViewModel> rows)
		{
			// Select is deferred: the stored sequence reads rows and casts each value to
			// LehrerBewegungValueViewModel every time it is enumerated.
			ExtendedFilter = rows.Select(row => ((LehrerBewegungValueViewModel)row.Value).Bewegung.Id);
		}
	}
}
