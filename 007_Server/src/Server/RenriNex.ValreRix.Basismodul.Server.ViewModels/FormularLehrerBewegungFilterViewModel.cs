/*
 * Page view model where the user chooses which teachers receive a formular. It resolves the shared
 * FormularLehrerBewegungFilter and binds two combo boxes and a check box to SelectedSchuljahr,
 * SelectedAbgegangenPartition and UseExtendedFilter. UI changes therefore pass through the
 * filter's setters. The next-page command branches on UseExtendedFilter.
 */
using System;
using System.Linq;
using System.Windows.Input;
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class FormularLehrerBewegungFilterViewModel : ViewViewModel
	{
		private readonly FormularLehrerBewegungFilter filter;
		private readonly BasisItemContext context;
		private readonly GenericComboBoxModel<int?> schuljahre;
		private readonly GenericComboBoxModel<bool?> abgegangenPartitionen;
		private readonly NullableBoolCheckBoxModel useExtendedFilter;

		public
		FormularLehrerBewegungFilterViewModel(ViewModel owner)
			: base(owner)
		{
			filter = (FormularLehrerBewegungFilter)Resolve<FormularFilter>();
			context = Resolve<BasisItemContext>();

			// If the current school year is N, the list holds N for current teachers, null for all
			// former teachers, then N-1 down to N-10. Each of these is labelled with two years,
			// e.g. "N-1/N" for N-1.
			Int32? laufendesSchuljahr = Resolve<BasisItemContext>().Schule.LaufendesSchuljahr;
			schuljahre = new GenericComboBoxModel<int?>(
				this,
				new[]
				{
					// Aktuelle Lehrer
					new SimpleComboBoxCandidate(laufendesSchuljahr, "Lehrer des aktuellen Schuljahres"),
					new SimpleComboBoxCandidate(null, "Alle ehemaligen Lehrer"),
				}.Union(Enumerable.Range(1, 10).Select(i =>
					new SimpleComboBoxCandidate(laufendesSchuljahr - i,
					String.Format("Ehemalige Lehrer des Schuljahres {0}/{1}", laufendesSchuljahr - i, laufendesSchuljahr - i + 1))))
				);
			schuljahre.BindValue()
				.ToSource(filter, x => x.SelectedSchuljahr);
			// null selects all teachers, false current ones and true departed ones, matching the
			// filter's default of false.
			abgegangenPartitionen = new GenericComboBoxModel<bool?>(
				this,
				new[]
				{
					new SimpleComboBoxCandidate(null, "[Alle]"),
					new SimpleComboBoxCandidate(false, "Aktuelle Lehrer"),
					new SimpleComboBoxCandidate(true, "Abgegangene Lehrer")
				}
			);
			abgegangenPartitionen.BindValue()
				.ToSource(filter, x => x.SelectedAbgegangenPartition);
			useExtendedFilter = new NullableBoolCheckBoxModel(this);
			useExtendedFilter.BindValue()
				.ToSource(filter, x => x.UseExtendedFilter);
		}

		public GenericComboBoxModel<int?> Schuljahre { get { return schuljahre; } }
		public GenericComboBoxModel<bool?> AbgegangenPartitionen { get { return abgegangenPartitionen; } }
		public NullableBoolCheckBoxModel UseExtendedFilter { get { return useExtendedFilter; } }

		public ICommand CommandBrowseBack
		{
			get
			{
				return Store.GetCommand(() => CommandBrowseBack, () =>
				{
					Resolve<INavigationService>().BrowseBack();
				});
			}
		}

		public ICommand CommandNextPage
		{
			get
			{
				return Store.GetCommand(() => CommandNextPage, () =>
				{
					// With explicit recipient selection, the user goes to
					// EmpfängerAuswahlViewModel to pick rows. Otherwise navigation moves straight
					// to the next page of the graph.
					if (filter.UseExtendedFilter)
						Resolve<INavigationService>().BrowseTo<EmpfängerAuswahlViewModel>(null);
					else
						Resolve<IGraphEdges>().BrowseNextPage(null);
				});
			}
		}
	}
}
