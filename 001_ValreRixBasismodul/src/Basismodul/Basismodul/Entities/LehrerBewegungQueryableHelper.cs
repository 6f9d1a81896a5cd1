/*
 * Filters teacher movements down to former ones. A movement qualifies when its school year differs
 * from its tenant's running year and no movement of the same teacher in the transaction has a
 * later year.
 */
using System.Linq;
using System.Linq.Expressions;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul {
    public static class LehrerBewegungQueryableHelper {
        public static IQueryable<LehrerBewegung> WhereEhemalig(this IQueryable<LehrerBewegung> bewegungen, ItemContextTransaction<BasisItemContext> tx) {
            return from bew in bewegungen
                   where bew.Schuljahr != bew.Mandant.LaufendesSchuljahr
                      && BasisItemContextTransaction.Query<LehrerBewegung>(tx)
                            .All(b => b.Lehrer.Id != bew.Lehrer.Id || b.Schuljahr <= bew.Schuljahr)
                   select bew;
        }
    }
}
