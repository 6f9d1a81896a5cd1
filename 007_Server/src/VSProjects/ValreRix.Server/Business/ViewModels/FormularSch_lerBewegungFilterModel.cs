/*
 * Backs the filter page for student-movement forms. Each combo box, the grade-level selection and
 * the checkbox write their value into the shared FormularSchülerBewegungFilter. When the school
 * year or the grade levels change, PropertyChanged is raised for Klassen, so the view reads that
 * property again. That read queries the database and builds a fresh class list, which is bound
 * back to the filter. The two commands go back, or go forward to recipient selection or to the
 * next workflow page, depending on UseExtendedFilter.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using System;
	using System.Linq;

	using RenriNex.Bind;
	using RenriNex.ViewModels;
	using RenriNex.Entities;
	using RenriNex.ValreRix.Platform;


	public class FormularSchülerBewegungFilterViewModel : ViewViewModel
	{
		private readonly FormularSchülerBewegungFilter filter;

		private readonly BasisItemContext context;

		private readonly GenericComboBoxModel<int?> schuljahre;

		private readonly SelectableCollectionViewModel<Klassenstufe> klassenstufen;

		private readonly GenericComboBoxModel<bool?> abgegangenPartitionen;

		private readonly NullableBoolCheckBoxModel useExtendedFilter;

		public FormularSchülerBewegungFilterViewModel(ViewModel owner)
			: base(owner)
		{
			this.filter = (FormularSchülerBewegungFilter)this.Resolve<FormularFilter>();
			this.context = this.Resolve<BasisItemContext>();

			//Sets combobox options
			var laufendesSchuljahr = this.context.Schule.LaufendesSchuljahr;
			// The options are the current year, then null for all former pupils, then the ten
			// previous years. With a current year of 2020, the year entries run from 2019/2020
			// down to 2010/2011.
			this.schuljahre = new GenericComboBoxModel<int?>(
				this,
				new[]
				{
					new SimpleComboBoxCandidate(laufendesSchuljahr, "Schüler des aktuellen Schuljahres"),
					new SimpleComboBoxCandidate(null, "Alle ehemaligen Schüler"),
				}
				.Union(Enumerable.Range(1, 10).Select(i => new SimpleComboBoxCandidate((int?)(laufendesSchuljahr - i), string.Format("Ehemalige Schüler des Schuljahres {0}/{1}", laufendesSchuljahr - i, laufendesSchuljahr - i + 1))))
				);
			// Sets filter.SelectedSchuljahr to the selected Item in combobox
			ValueBindingHelper.ToSource(this.schuljahre.BindValue(), this.filter, x => x.SelectedSchuljahr);

			// Every Klassenstufe is offered. The selected set goes to the filter, whose setter
			// also clears the chosen class.
			this.klassenstufen = new SelectableCollectionViewModel<Klassenstufe>(this, Klassenstufe.All);
			ValueBindingHelper.ToSource(this.klassenstufen.BindProperty(x => x.Selected), this.filter, x => x.SelectedKlassenstufe);

			// null stands for all pupils, while false and true pick one side of the filter's
			// leaving-status partition.
			this.abgegangenPartitionen = new GenericComboBoxModel<bool?>(
				this,
				new[]
				{
					new SimpleComboBoxCandidate(null, "[Alle]"),
					new SimpleComboBoxCandidate(false, "Aktuelle Schüler"),
					new SimpleComboBoxCandidate(true, "Abgegangene Schüler"),
				}
				);
			ValueBindingHelper.ToSource(this.abgegangenPartitionen.BindValue(), this.filter, x => x.SelectedAbgegangenPartition);

			this.useExtendedFilter = new NullableBoolCheckBoxModel(this);
			ValueBindingHelper.ToSource(this.useExtendedFilter.BindValue(), this.filter, x => x.UseExtendedFilter);

			// Raising PropertyChanged for Klassen makes bound views read it again, which rebuilds
			// the class list for the new year and grade levels.
			ValueBindingHelper.ToSource(
				this.BindAction(() => this.RaisePropertyChanged(() => this.Klassen)),
				this.filter,
				x => x.SelectedSchuljahr,
				x => x.SelectedKlassenstufe);
		}

		public GenericComboBoxModel<int?> Schuljahre
		{
			get { return this.schuljahre; }
		}

		public SelectableCollectionViewModel<Klassenstufe> Klassenstufen
		{
			get { return this.klassenstufen; }
		}

		public GenericComboBoxModel<bool?> AbgegangenPartitionen
		{
			get { return this.abgegangenPartitionen; }
		}

		public NullableBoolCheckBoxModel UseExtendedFilter
		{
			get { return this.useExtendedFilter; }
		}

		/// <summary>
		/// Each read opens a transaction, runs the class query and returns a new combo box model
		/// whose binding writes the chosen class into filter.SelectedKlassePartition.
		/// </summary>
		public GenericComboBoxModel<KlassePartition> Klassen
		{
			get
			{
				// Getting Classes from Databse
				using (var tr = context.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
				{
					IQueryable<Klasse> kQuery = tr.Query<Klasse>();

					// Filter Classes by Year
					if (filter.SelectedSchuljahr.HasValue)
					{
						kQuery = kQuery
						.Where(k => k.Schuljahr == filter.SelectedSchuljahr);
					}
					else
					{

						// With no year chosen, the page lists former pupils, so classes of the
						// current school year are excluded.
						kQuery = kQuery
						.Where(k => k.Schuljahr != context.Schule.LaufendesSchuljahr);
					}


					// Ordering Klasses
					var klQuery = kQuery
							.OrderByDescending(k => k.Schuljahr)
							.ThenBy(k => k.Stufe)
							.ThenBy(k => k.Parallelkennung);

					// Partitions are built for the chosen year, or for the ten previous years when
					// none is chosen. Only partitions whose grade level is among the selected ones
					// are kept.
					var klassen = new GenericComboBoxModel<KlassePartition>(
						this,
						KlassePartition.FromKlassen(klQuery,
						filter.SelectedSchuljahr.HasValue
						?
						new[] { filter.SelectedSchuljahr.Value }
						:
						Enumerable.Range(1, 10).Select(i => context.Schule.LaufendesSchuljahr.Value - i)
						,
						context.Schule)
						.Where(kp => filter.SelectedKlassenstufe.Contains(kp.Klassenstufe))
						,
						"[Alle]"
						);
					ValueBindingHelper.ToSource(klassen.BindValue(), this.filter, x => x.SelectedKlassePartition);
					return klassen;
				}
			}
		}


		public System.Windows.Input.ICommand CommandBrowseBack
		{
			get
			{
				return this.Store.GetCommand(() => this.CommandBrowseBack, () =>
				{
					this.Resolve<INavigationService>().BrowseBack();
				});
			}
		}

		public System.Windows.Input.ICommand CommandNextPage
		{
			get
			{
				return this.Store.GetCommand(() => this.CommandNextPage, () =>
				{
					// With the extended filter, the user picks individual recipients first;
					// otherwise the workflow graph moves straight to its next page.
					if (filter.UseExtendedFilter)
					{
						NavigationContextHelper.BrowseTo<EmpfängerAuswahlViewModel>(this.Resolve<INavigationService>(), null);
					}
					else
					{
						this.Resolve<IGraphEdges>().BrowseNextPage(null);
					}
				});
			}
		}
	}
}
