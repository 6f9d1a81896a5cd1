/*
 * Loads the year's Mahlzeitenausgabe rows in the transaction, derives that year's
 * Erfassungszeiträume from them and returns one CatererAbrechnungsItem per period that equals or
 * truly overlaps the requested range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
namespace RenriNex.ValreRix.Basismodul
{
    public class CatererAbrechnungsItemFactory
    {
        public IEnumerable<CatererAbrechnungsItem> CreateFromZeitraum(ItemContextTransaction<BasisItemContext> tx, Zeitraum zeitraum)
        {
            // A range that crosses a year boundary is rejected, because both the query and the
            // period collection work on a single Jahr.
            if (zeitraum.Start.Year != zeitraum.End.Year)
            {
                throw new ArgumentException("zeitraum");
            }
            var mahlzeitenausgaben = tx.Query<Mahlzeitenausgabe>().Where(ausgabe => ausgabe.Jahr == zeitraum.Start.Year).ToList();
            return new ErfassungszeitraumCollection(mahlzeitenausgaben).Where(z => z.IsEqual(zeitraum) || z.HasEchteÜberschneidung(zeitraum)).Select(z => new CatererAbrechnungsItem(z, mahlzeitenausgaben)).ToList();
        }

    }
}
