/*
 * Holds the selection criteria for printing forms about student movements and loads the matching
 * records on demand. The constructor sets defaults and restores a class or an explicit recipient
 * list from the workflow arguments. Every criterion setter clears isFetched, and GetItemsSource
 * and GetIds both call Fetch, which reloads only while that flag is false. Results therefore stay
 * cached until a criterion changes. CreateListeFilter hands the partition criteria to a list
 * filter, and SetExtendedFilter takes an id list from grid rows.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;

	using RenriNex.Entities;
	using RenriNex.ValreRix.Platform;
	using RenriNex.Remoting.Server;
	using RenriNex.ViewModels;

	using LinqKit;


	public class FormularSchülerBewegungFilter : FormularFilter, INotifyPropertyChanged
	{
		// Give us Access To database
		private readonly BasisItemContext context;
		/// <summary>
		/// This stays false until Fetch has loaded schülerBewegungen for the current criteria, and
		/// each setter resets it.
		/// </summary>
		private bool isFetched;

		// Filter atributes
		private Int32? selectedSchuljahr;
		private IEnumerable<Klassenstufe> selectedKlassenstufe;
		private KlassePartition selectedKlassePartition;
		private Boolean? selectedAbgegangenPartition = false;
		private bool useExtendedFilter;
		private IEnumerable<int> extendedFilter = new int[0];

		private SchülerBewegung[] schülerBewegungen = new SchülerBewegung[0];


		public event PropertyChangedEventHandler PropertyChanged;

		public FormularSchülerBewegungFilter(
				BasisItemContext context,
				FormularEditorWorkflowArgs args
			)
		{
			this.context = context;
			this.selectedSchuljahr = this.context.Schule.LaufendesSchuljahr;
			// The default grade levels are one to four. A restored class or a recipient list
			// widens this to all levels.
			this.selectedKlassenstufe = new[] { Klassenstufe.Eins, Klassenstufe.Zwei, Klassenstufe.Drei, Klassenstufe.Vier };

			using (var tr = this.context.BeginTransaction(IsolationLevel.ReadCommitted))
			{
				var kpQuery = tr.Query<Klasse>()
					.OrderByDescending(k => k.Schuljahr)
					.ThenBy(k => k.Stufe)
					.ThenBy(k => k.Parallelkennung);

				var klassen = KlassePartition
					.FromKlassen(
						kpQuery,
						Enumerable.Range(1, 10).Select(i => this.context.Schule.LaufendesSchuljahr.Value - i),
						context.Schule
					);

				// FromArgsString looks up args.KlassePartition among partitions of the ten years
				// before the current one. When a class is found, all grade levels are allowed so
				// the Klassenstufe criterion does not exclude it.
				selectedKlassePartition = KlassePartition.FromArgsString(klassen, args.KlassePartition);
				if (selectedKlassePartition != null)
				{
					this.selectedKlassenstufe = Klassenstufe.All;
				}
			}

			if (args.EmpfängerIds != null)
			{
				// A recipient list turns on the extended filter and widens grade level and leaving
				// status, so those criteria do not narrow the id list.
				this.UseExtendedFilter = true;
				// Clear the filter

				this.selectedKlassenstufe = Klassenstufe.All;
				this.selectedAbgegangenPartition = null;
				// The ids arrive separated by semicolons, for example "12;15" gives [12, 15]. A
				// segment that is not an integer, including an empty one, makes int.Parse throw.
				this.ExtendedFilter = args.EmpfängerIds.Split(";".ToCharArray())
					.Select(id => int.Parse(id))
					.ToArray();
			}
		}

		[Remote]
		public Int32? SelectedSchuljahr
		{
			get { return this.selectedSchuljahr; }
			set
			{
				// The class is cleared so that a class from another year cannot stay selected. The
				// change event lets the filter view rebuild its class list.
				this.selectedSchuljahr = value;
				this.isFetched = false;
				this.selectedKlassePartition = null;
				PropertyChanged.Raise(this, () => this.SelectedSchuljahr);
			}
		}

		[Remote]
		public IEnumerable<Klassenstufe> SelectedKlassenstufe
		{
			get
			{
				return this.selectedKlassenstufe;
			}
			set
			{
				this.selectedKlassenstufe = value;
				this.isFetched = false;
				this.selectedKlassePartition = null;
				PropertyChanged.Raise(this, () => this.SelectedKlassenstufe);
			}
		}

		[Remote]
		public KlassePartition SelectedKlassePartition
		{
			get { return this.selectedKlassePartition; }
			set
			{
				// This setter only invalidates the cache and raises no change event.
				this.selectedKlassePartition = value;
				this.isFetched = false;
			}
		}

		[Remote]
		public Boolean? SelectedAbgegangenPartition
		{
			get { return this.selectedAbgegangenPartition; }
			set
			{
				this.selectedAbgegangenPartition = value;
				this.isFetched = false;
			}
		}

		public bool UseExtendedFilter
		{
			get
			{
				return this.useExtendedFilter;
			}
			set
			{
				this.useExtendedFilter = value;
				this.isFetched = false;
			}
		}

		public override IEnumerable<int> ExtendedFilter
		{
			get
			{
				return this.extendedFilter;
			}
			set
			{
				// A lazily evaluated sequence may be stored here; Fetch copies it into an array
				// when it loads.
				this.extendedFilter = value;
				this.isFetched = false;
			}
		}

		public override object[] GetItemsSource(IEnumerable<String> fields)
		{
			this.Fetch();
			var schülerBewegungSource = new ErzbEmpfängerCollection(this.schülerBewegungen, fields).ToArray();
			return schülerBewegungSource;
		}

		public override int[] GetIds()
		{
			this.Fetch();
			return this.schülerBewegungen.Select(bew => bew.Id).ToArray();
		}

		/// <summary>
		/// Copies the four partition criteria into a list filter built on the system layout
		/// "Allgemeine Schülerliste". UseExtendedFilter and the id list are not passed on.
		/// </summary>
		public override ListeFilter CreateListeFilter(ViewModel owner)
		{
			var layoutService = new ListenlayoutStorageService(
				owner,
				owner.Resolve<ItemPersistenceService<BasisItemContext>>(),
				owner.Resolve<FileSystemService>(),
				"Schüler"
			);
			var layout = layoutService.Load(new ListenlayoutId(isSystem: true, name: "Allgemeine Schülerliste"));
			var filter = new SchülerBewegungFilter(owner, this.context, layout, new ListenlayoutWorkflowArgs());
			filter.SelectedSchuljahr = this.selectedSchuljahr;
			filter.SelectedKlassenstufe = this.selectedKlassenstufe;
			filter.SelectedKlassePartition = this.selectedKlassePartition;
			filter.SelectedAbgegangenPartition = this.selectedAbgegangenPartition;

			return filter;
		}

		public override void SetExtendedFilter(IEnumerable<GridRowViewModel> rows)
		{
			// The Select is stored unevaluated, so rows are cast only when ExtendedFilter is
			// enumerated. A row whose Value is not a SchülerBewegungValueViewModel throws at that
			// point.
			this.ExtendedFilter = rows
				.Select(row =>
				{
					var svm = (SchülerBewegungValueViewModel)row.Value;
					return svm.Bewegung.Id;
				});
		}

		private void Fetch()
		{
			if (!this.isFetched)
			{
				this.isFetched = true;

				using (var tr = this.context.BeginTransaction(IsolationLevel.ReadCommitted))
				{
					var isExtendedFilterErzb = this.useExtendedFilter;
					var extendedFilter = this.extendedFilter.ToArray();
					IQueryable<SchülerBewegung> query = tr.Query<SchülerBewegung>();

					// The school-year partition is skipped when the extended filter is on, but
					// grade level, class and leaving status still apply.
					if (!isExtendedFilterErzb)
					{
						query = SchülerBewegungQueryableHelper.WhereSchuljahrParitition(query, this.selectedSchuljahr, tr);
					}
					query = SchülerBewegungQueryableHelper.WhereAbgegangenePartition(
						SchülerBewegungQueryableHelper.WhereKlassePartition(
							SchülerBewegungQueryableHelper.WhereKlassenstufe(query, this.selectedKlassenstufe),
							this.selectedKlassePartition),
						this.selectedAbgegangenPartition);

					//In Case of ErzbFilter
					if (isExtendedFilterErzb)
					{
						// extendedFilter is a local array, so this Contains becomes a list of ids
						// inside the query.
						query = query.Where(bewegung => extendedFilter.Contains(bewegung.Id));
					}


					// NHibernate's Fetch and ThenFetch load each pupil with its address, and each
					// class with its class teacher, in the same query.
					var bewegungen =
						query.Fetch(bew => bew.Schüler).ThenFetch(p => p.Adresse)
						.Fetch(bew => bew.Klasse).ThenFetch(k => k.Klassenlehrer)
						.ToList()
					;

					// Neccessary in Order To calc with .Anschrift
					var schülerIds = query.Select(bew => bew.Schüler.Id).ToArray();

					// The results of these queries are discarded. They are run so the related
					// pupil and school records are loaded in the transaction's session before the
					// records are used.
					tr.Query<Schüler>()
						.Where(s => schülerIds
						.Contains(s.Id))
						.Fetch(s => s.PersonNotiz)
						.Fetch(s => s.FotoBitmap)
						.Fetch(s => s.Arzt).ThenFetch(a => a.Adresse)
						.Fetch(s => s.Krankenkasse)
						.Fetch(s => s.Mutter).ThenFetch(s => s.Adresse)
						.Fetch(s => s.Vater).ThenFetch(s => s.Adresse)
						.Fetch(s => s.Sonstige).ThenFetch(s => s.Adresse)
						.ToList()
					;

					// Each collection gets its own query, so joining two collections does not
					// multiply rows.
					tr.Query<Schüler>()
						.Where(s => schülerIds
						.Contains(s.Id))
						.FetchMany(s => s.SchullaufbahnsIntern)
						.ToList()
					;

					tr.Query<Schüler>()
						.Where(s => schülerIds
						.Contains(s.Id))
						.FetchMany(s => s.BisherigeSchulen)
						.ToList()
					;

					tr.Query<Schule>()
						.Where(sch => sch.Id == this.context.Schule.Id)
						.Fetch(sch => sch.Adresse)
						.Fetch(sch => sch.Notfallmediziner).ThenFetch(nm => nm.Adresse)
						.Fetch(sch => sch.BriefkopfBitmap)
						.Fetch(sch => sch.Rektor).ThenFetch(l => l.FotoBitmap)
						.Fetch(sch => sch.Konrektor).ThenFetch(l => l.FotoBitmap)
						.ToList();

					// The records are sorted in memory by class name, then surname, then first
					// name. A movement without a class has a null key, which sorts first.
					this.schülerBewegungen =
						bewegungen
						.OrderBy(bew => bew.Klasse?.Bezeichnung)
							.ThenBy(bew => bew.Schüler.Name)
							.ThenBy(bew => bew.Schüler.Vorname)
						.ToArray();
				}
			}
		}
	}
}
