/*
 * Extension methods that split ErzbPerson records by whether any Schüler links to them as Mutter,
 * Vater or Sonstige, and find groups of linked persons sharing Name and Vorname. Each filter comes
 * in an IEnumerable form evaluated in memory and an IQueryable form handed to the query provider.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public static class ErzbPersonDuplikatHelper
	{
		public static IEnumerable<ErzbPerson> WhereVerwaist(this IEnumerable<ErzbPerson> erzbPersonen)
		{
			return erzbPersonen.Where(e => e.SchülersAlsMutter.Count() == 0 && e.SchülersAlsVater.Count() == 0 && e.SchülersAlsSonstige.Count() == 0);
		}

		public static IQueryable<ErzbPerson> WhereVerwaist(this IQueryable<ErzbPerson> erzbPersonen)
		{
			return erzbPersonen.Where(e => e.SchülersAlsMutter.Count() == 0 && e.SchülersAlsVater.Count() == 0 && e.SchülersAlsSonstige.Count() == 0);
		}

		public static IEnumerable<ErzbPerson> WhereNotVerwaist(this IEnumerable<ErzbPerson> erzbPersonen)
		{
			return erzbPersonen.Where(e => e.SchülersAlsMutter.Count() > 0 || e.SchülersAlsVater.Count() > 0 || e.SchülersAlsSonstige.Count() > 0);
		}

		public static IQueryable<ErzbPerson> WhereNotVerwaist(this IQueryable<ErzbPerson> erzbPersonen)
		{
			return erzbPersonen.Where(e => e.SchülersAlsMutter.Count() > 0 || e.SchülersAlsVater.Count() > 0 || e.SchülersAlsSonstige.Count() > 0);
		}

		public static IEnumerable<IEnumerable<ErzbPerson>> GroupByDuplikat(this IEnumerable<ErzbPerson> erzbPersonen)
		{
			// Orphaned persons are excluded before grouping and single-member groups are dropped,
			// so two linked "Meier, Anna" records form one group while a lone one forms none.
			return erzbPersonen.WhereNotVerwaist().GroupBy(e => new { e.Name, e.Vorname }).Where(g => g.Count() > 1);
		}

		public static int CountDuplikat(this IQueryable<ErzbPerson> erzbPersonen)
		{
			// Counts duplicate groups, not persons: three linked records with one name and two
			// with another give 2, and a name held by one record adds nothing.
			return erzbPersonen.WhereNotVerwaist().GroupBy(e => new { e.Name, e.Vorname }).Select(g => g.Count()).Where(count => count > 1).ToArray().Count();
		}

	}
}
