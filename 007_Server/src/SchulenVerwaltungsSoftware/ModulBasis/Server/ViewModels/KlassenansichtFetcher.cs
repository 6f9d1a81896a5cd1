/*
 * Loads one class and all of its student movements, together with the related people, addresses
 * and photos, in one transaction.
 */
using RenriNex.Entities;
using RenriNex.Platform.Server;
using System.Collections.ObjectModel;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public class KlassenansichtFetcher : IItemFetcher
	{
		public ItemBase Fetch(ItemContextTransaction<BasisItemContext> tx, ItemReference reference)
		{
			// Ergebnisse werden automatisch in den Items
			// registriert - also unten auch von dort holen
			var schülerBewegungen = tx.Query<SchülerBewegung>()
				.Where((bew) => bew.Klasse.Id == reference.Id)
				.Fetch((bew) => bew.Klasse)
					.ThenFetch((k) => k.Klassenlehrer)
						.ThenFetch((l) => l.FotoBitmap)
				.Fetch((bew) => bew.Schüler)
					.ThenFetch((s) => s.Adresse)
				.Fetch((bew) => bew.Schüler)
					.ThenFetch((s) => s.FotoBitmap)
				.ToList();

			// Mother, father and Sonstige are each loaded with their address in three further
			// queries over the same movements; their results are not kept.
			tx.Query<SchülerBewegung>()
				.Where((bew) => bew.Klasse.Id == reference.Id)
				.Fetch((bew) => bew.Schüler)
					.ThenFetch((s) => s.Mutter)
						.ThenFetch((s) => s.Adresse)
				.ToList();

			tx.Query<SchülerBewegung>()
				.Where((bew) => bew.Klasse.Id == reference.Id)
				.Fetch((bew) => bew.Schüler)
					.ThenFetch((s) => s.Vater)
						.ThenFetch((s) => s.Adresse)
				.ToList();

			tx.Query<SchülerBewegung>()
				.Where((bew) => bew.Klasse.Id == reference.Id)
				.Fetch((bew) => bew.Schüler)
					.ThenFetch((s) => s.Sonstige)
						.ThenFetch((s) => s.Adresse)
				.ToList();

			// If the class has no movements, the first query returns nothing, so the class is read
			// directly by reference instead.
			var klasse = schülerBewegungen.Count > 0
				? schülerBewegungen[0].Klasse
				: tx.GetItem<Klasse>(reference);

			// When a class was found, its movement collection is replaced with the loaded list;
			// when the class is null, null is returned.
			klasse?.SchülerBewegungenAlle.Override(new ObservableCollection<SchülerBewegung>(schülerBewegungen));

			return klasse;
		}
	}
}
