/*
 * Provides the two combo boxes that choose which teacher movements the list shows, and binds their
 * values into the resolved filter's SelectedSchuljahr and SelectedAbgegangenPartition. It also
 * exposes commands to go back and to move to the next page. The resolved ListeFilter must be a
 * LehrerBewegungFilter, otherwise the cast throws InvalidCastException.
 */
using RenriNex.Ambassador.Platform;
using RenriNex.ViewModels;
using System;
using System.Windows.Input;
using System.Linq;
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using System.Linq.Expressions;
using RenriNex.Bind;

namespace RenriNex.ValreRix.Basismodul
{
	public class LehrerBewegungFilterViewModel : ViewViewModel
	{
		private readonly LehrerBewegungFilter filter;
		private readonly BasisItemContext context;
		private readonly GenericComboBoxModel<int?> schuljahre;
		private readonly GenericComboBoxModel<bool?> abgegangenPartitionen;

		public LehrerBewegungFilterViewModel(ViewModel owner) : base(owner)
		{
			filter = (LehrerBewegungFilter)Resolve<ListeFilter>();
			context = Resolve<BasisItemContext>();

			var laufendesSchuljahr = context.Schule.LaufendesSchuljahr;
			// Candidates are the running year, then null for all former teachers, then ten past
			// years. With a running year N, these are N-1 down to N-10, each labelled as that year
			// slash the next, e.g. N-1/N.
			schuljahre = new GenericComboBoxModel<int?>(this,
				new[] { new SimpleComboBoxCandidate(laufendesSchuljahr, "Lehrer des aktuellen Schuljahres"), new SimpleComboBoxCandidate(null, "Alle ehemaligen Lehrer"), }.Union(
				Enumerable.Range(1, 10).Select(i => new SimpleComboBoxCandidate(laufendesSchuljahr - i, string.Format("Ehemalige Lehrer des Schuljahres {0}/{1}", laufendesSchuljahr - i, laufendesSchuljahr - i + 1)))));
			// Selecting an entry writes it into the filter, which clears the filter's cache so the
			// grid queries again.
			ValueBindingHelper.ToSource(schuljahre.BindValue(), filter, x => x.SelectedSchuljahr);

			// The values match the filter's test: null shows everyone, false current teachers,
			// true departed ones.
			abgegangenPartitionen = new GenericComboBoxModel<bool?>(this, new[] {
				new SimpleComboBoxCandidate(null, "[Alle]"),
				new SimpleComboBoxCandidate(false, "Aktuelle Lehrer"),
				new SimpleComboBoxCandidate(true, "Abgegangene Lehrer") });
			ValueBindingHelper.ToSource(abgegangenPartitionen.BindValue(), filter, x => x.SelectedAbgegangenPartition);
		}

		public GenericComboBoxModel<int?> Schuljahre => schuljahre;

		public GenericComboBoxModel<bool?> AbgegangenPartitionen => abgegangenPartitionen;

		public ICommand CommandBrowseBack => Store.GetCommand(() => CommandBrowseBack, () => Resolve<INavigationService>().BrowseBack());

		public ICommand CommandNextPage => Store.GetCommand(() => CommandNextPage, () => Resolve<IGraphEdges>().BrowseNextPage(null));
	}
}
