/*
 * Extension filters that narrow a Klasse query by school year or grade level. They add Where
 * clauses, so the result remains a composable IQueryable.
 */
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public static class KlasseQueryableHelper
	{
		public static IQueryable<Klasse> WhereAktuellesSchuljahr(this IQueryable<Klasse> klassen)
		{
			// Compares each class with its own Mandant's running year, so classes of several
			// Mandanten each match their own year.
			return klassen.Where(k => k.Schuljahr == k.Mandant.LaufendesSchuljahr);
		}

		public static IQueryable<Klasse> WhereSchuljahr(this IQueryable<Klasse> klassen, int schuljahr)
		{
			return klassen.Where(k => k.Schuljahr == schuljahr);
		}

		public static IQueryable<Klasse> WhereKlassenstufe(this IQueryable<Klasse> klassen, Klassenstufe klassenstufe)
		{
			if (klassenstufe == Klassenstufe.Bewerber)
			{
				return klassen.Where(k => k.Stufe == Klassenstufe.Bewerber);
			}
			return klassen.Where(k => k.Stufe == klassenstufe);
		}
	}
}
