/*
 * Resolves an ItemReference to an ItemBase inside a caller-supplied BasisItemContext transaction.
 */
using RenriNex.Entities;
using System.Linq.Expressions;

namespace RenriNex.ValreRix.Basismodul
{
    public interface IItemFetcher
    {
        ItemBase Fetch(ItemContextTransaction<BasisItemContext> tx, ItemReference reference);
    }
}
