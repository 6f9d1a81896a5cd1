using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LinqKit;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die Abfragen der Suche (<see cref="SucheWorkflow"/>): jedes Wort des Suchtexts muss im Namen oder Vornamen
    /// (bei Institutionen im Namen, bei Journaleinträgen im Titel) vorkommen, ohne Groß-/Kleinschreibung.
    /// </summary>
    public static class SucheQuery
    {
        private static string[] Wörter(string q)
        {
            return (q ?? string.Empty).ToLower().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static Expression<Func<T, bool>> Alle<T>(string q, Func<string, Expression<Func<T, bool>>> wort)
        {
            var wörter = Wörter(q);
            if (wörter.Length == 0)
            {
                return x => false;
            }
            var predicate = PredicateBuilder.New<T>(true);
            foreach (var w in wörter)
            {
                predicate = predicate.And(wort(w));
            }
            return ((Expression<Func<T, bool>>)predicate).Expand();
        }

        private static Expression<Func<SchülerBewegung, bool>> SchülerPasst(string q)
        {
            return Alle<SchülerBewegung>(q, w => bew => bew.Schüler.Name.ToLower().Contains(w) || bew.Schüler.Vorname.ToLower().Contains(w));
        }

        public static IList<SchülerBewegung> SchülerBewegungen(ItemContextTransaction<BasisItemContext> tx, string q)
        {
            return tx.QuerySchülerBewegungenAlleDesSchuljahres().Where(SchülerPasst(q)).Fetch(bew => bew.Schüler).ToList();
        }

        public static IList<SchülerBewegung> SchülerBewegungenEhemalige(ItemContextTransaction<BasisItemContext> tx, string q)
        {
            return tx.Query<SchülerBewegung>().WhereEhemalig(tx).Where(SchülerPasst(q)).Fetch(bew => bew.Schüler).ToList();
        }

        public static IList<ErzbPerson> ErzbPersonen(ItemContextTransaction<BasisItemContext> tx, string q)
        {
            return tx.Query<ErzbPerson>().Where(Alle<ErzbPerson>(q, w => e => e.Name.ToLower().Contains(w) || e.Vorname.ToLower().Contains(w))).ToList();
        }

        public static IList<Journaleintrag> Journaleinträge(ItemContextTransaction<BasisItemContext> tx, string q)
        {
            return tx.Query<Journaleintrag>().Where(Alle<Journaleintrag>(q, w => j => j.Titel.ToLower().Contains(w))).ToList();
        }

        public static IList<MitarbeiterBewegung> MitarbeiterBewegungen(ItemContextTransaction<BasisItemContext> tx, string q)
        {
            return tx.QueryLehrerBewegungenAktuellDesSchuljahres()
                .Where(Alle<LehrerBewegung>(q, w => bew => bew.Lehrer.Name.ToLower().Contains(w) || bew.Lehrer.Vorname.ToLower().Contains(w)))
                .ToList().Cast<MitarbeiterBewegung>()
                .Concat(tx.QueryVerwaltungsmitarbeiterBewegungenAktuellDesSchuljahres()
                    .Where(Alle<VerwaltungsmitarbeiterBewegung>(q, w => bew => bew.Verwaltungsmitarbeiter.Name.ToLower().Contains(w) || bew.Verwaltungsmitarbeiter.Vorname.ToLower().Contains(w)))
                    .ToList())
                .ToList();
        }

        public static IList<MitarbeiterBewegung> MitarbeiterBewegungenEhemalige(ItemContextTransaction<BasisItemContext> tx, string q)
        {
            return tx.Query<LehrerBewegung>().WhereEhemalig(tx)
                .Where(Alle<LehrerBewegung>(q, w => bew => bew.Lehrer.Name.ToLower().Contains(w) || bew.Lehrer.Vorname.ToLower().Contains(w)))
                .ToList().Cast<MitarbeiterBewegung>()
                .Concat(tx.Query<VerwaltungsmitarbeiterBewegung>()
                    .Where(bew => bew.Schuljahr != bew.Mandant.LaufendesSchuljahr && tx.Query<VerwaltungsmitarbeiterBewegung>().All(b => b.Verwaltungsmitarbeiter.Id != bew.Verwaltungsmitarbeiter.Id || b.Schuljahr <= bew.Schuljahr))
                    .Where(Alle<VerwaltungsmitarbeiterBewegung>(q, w => bew => bew.Verwaltungsmitarbeiter.Name.ToLower().Contains(w) || bew.Verwaltungsmitarbeiter.Vorname.ToLower().Contains(w)))
                    .ToList())
                .ToList();
        }

        public static IList<T> Institutionen<T>(ItemContextTransaction<BasisItemContext> tx, string q) where T : Institution
        {
            return tx.Query<T>().Where(Alle<T>(q, w => i => i.Name1.ToLower().Contains(w))).ToList();
        }
    }
}
