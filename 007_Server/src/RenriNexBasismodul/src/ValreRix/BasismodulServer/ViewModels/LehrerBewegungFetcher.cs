/*
 * Loads a LehrerBewegung by id, eagerly fetching the teacher's address, movements, photo and note.
 */
using RenriNex.Entities;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
	public class LehrerBewegungFetcher :IItemFetcher
	{
		public ItemBase Fetch(ItemContextTransaction<BasisItemContext> tx, ItemReference reference)
		{
			// ToList runs the query before FirstOrDefault, so no row limit cuts the fetched
			// movement collection.
			return tx.Query<LehrerBewegung>().Where(bew => bew.Id == reference.Id)
				.Fetch(bew => bew.Lehrer).ThenFetch(l => l.Adresse)
				.Fetch(bew => bew.Lehrer).ThenFetchMany(l => l.LehrerBewegungen)
				.Fetch(bew => bew.Lehrer).ThenFetch(l => l.FotoBitmap)
				.Fetch(bew => bew.Lehrer).ThenFetch(l => l.PersonNotiz)
				.ToList()
				.FirstOrDefault();
		}
	}
}
