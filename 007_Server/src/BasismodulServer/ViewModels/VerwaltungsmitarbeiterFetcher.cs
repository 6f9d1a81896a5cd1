/*
 * Loads one VerwaltungsmitarbeiterBewegung by id, eagerly fetching the employee's address, photo
 * and note, or returns null when no item matches.
 */
using RenriNex.Entities;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public class VerwaltungsmitarbeiterBewegungFetcher : IItemFetcher
	{
		public ItemBase Fetch(ItemContextTransaction<BasisItemContext> tx, ItemReference reference)
		{
			// Each branch repeats Fetch to start a new eager-load path.
			return tx.Query<VerwaltungsmitarbeiterBewegung>()
				.Where(bew => bew.Id == reference.Id)
				.Fetch(bew => bew.Verwaltungsmitarbeiter).ThenFetch(m => m.Adresse)
				.Fetch(bew => bew.Verwaltungsmitarbeiter).ThenFetch(m => m.FotoBitmap)
				.Fetch(bew => bew.Verwaltungsmitarbeiter).ThenFetch(m => m.PersonNotiz)
				.FirstOrDefault();
		}
	}
}
