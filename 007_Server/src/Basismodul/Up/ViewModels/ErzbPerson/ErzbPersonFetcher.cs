/*
 * Loads one ErzbPerson by the reference's Id, fetching its address, note and photo in the same
 * query, and returns null when no row matches.
 */
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public class ErzbPersonFetcher : IItemFetcher
    {
        public ItemBase Fetch(ItemContextTransaction<BasisItemContext> tx, ItemReference reference)
        {
            return tx.Query<ErzbPerson>()
                .Where(e => e.Id == reference.Id)
                .Fetch(e => e.Adresse)
                .Fetch(e => e.PersonNotiz)
                .Fetch(e => e.FotoBitmap)
                .FirstOrDefault();
        }
    }
}
