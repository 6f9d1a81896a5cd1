/*
 * Abstract recipient filter for formulars. Subclasses supply recipient objects and their ids, the
 * list filter shown in the UI, and an extended filter of explicitly picked ids.
 */
using RenriNex.ViewModels;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
	public abstract class FormularFilter
	{
		public abstract IEnumerable<int> ExtendedFilter { get; set; }

		public abstract object[] GetItemsSource(IEnumerable<string> fields);
		public abstract int[] GetIds();
		public abstract ListeFilter CreateListeFilter(ViewModel owner);
		public abstract void SetExtendedFilter(IEnumerable<GridRowViewModel> rows);
	}
}
