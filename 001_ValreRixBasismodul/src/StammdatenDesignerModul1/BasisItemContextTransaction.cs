/*
 * Extension methods on a BasisItemContext transaction that confine lookups and queries to the
 * context's mandant when it has a MandantId. GetItem fetches directly and drops items whose
 * Mandant is another school, while Query adds a matching Where clause for most item types. The
 * school-year queries build on Query and on each other. Step by step they narrow to the running
 * school year, to people without an Abgangsdatum and to classes that count for statistics, so the
 * mandant filter applies to all of them.
 */
using System;
using System.Collections.Generic;
using RenriNex.Entities;
using System.Linq;
using System.Linq.Expressions;

namespace RenriNex.ValreRix.Basismodul
{
    public static class BasisItemContextTransaction
    {
        public static T GetItem<T>(this ItemContextTransaction<BasisItemContext> tx, RenriNex.Entities.ItemReference reference) where  T : ItemBase
        {
            // A null result passes through the cast, but an item of another type makes the cast
            // throw.
            return (T)tx.GetItem(typeof(T), reference);
        }

        public static ItemBase GetItem(this ItemContextTransaction<BasisItemContext> tx, Type type, RenriNex.Entities.ItemReference reference)
        {
            // The directly fetched item must be a BasisItem, or this cast throws.
            var item = (BasisItem)tx.GetItemDirect(type, reference);

            if (item == null)
            {
                return null;
            }

            // With MandantId 7: no mandant on the context or on the item returns the item,
            // Mandant.Id 7 returns it, and Mandant.Id 3 gives null as if nothing were found.
            if (tx.Context.MandantId == null)
            {
                return item;
            }

            if (item.Mandant == null)
            {
                return item;
            }

            if (item.Mandant.Id == tx.Context.MandantId)
            {
                return item;
            }

            return null;
        }

        public static ItemBase GetItem(this ItemContextTransaction<BasisItemContext> tx, ItemTypeReference typeReference, ItemReference reference)
        {
            // Resolves the type reference through the context, then applies the same mandant
            // check.
            return tx.GetItem(tx.Context.GetItemType(typeReference).Type, reference);
        }

        public static IQueryable<T> Query<T>(this ItemContextTransaction<BasisItemContext> tx) where T : BasisItem
        {
            // With a MandantId, most types are filtered by their Mandant, Schule is filtered to
            // the current school itself, and User is left unfiltered; without a MandantId nothing
            // is filtered.
            if (tx.Context.MandantId != null
                && !new[] { typeof(Schule), typeof(User) }.Contains(typeof(T)))
            {
                return tx.QueryDirect<T>()
                    .Where(item => item.Mandant.Id == tx.Context.MandantId);
            }

            else if (tx.Context.MandantId != null
                && typeof(T) == typeof(Schule))
            {
                return tx.QueryDirect<T>()
                    .Where(schule => schule.Id == tx.Context.MandantId);
            }

            return tx.QueryDirect<T>();
        }

        public static IEnumerable<PersonTelefon> FindMatchingPersonTelefon(this ItemContextTransaction<BasisItemContext> tx, string telefon)
        {
            // ToList makes each of the three queries run when this method is called. A person
            // matching in two fields appears once per field, each time with the Adresse member
            // that matched.
            return
                   (from person in tx.Query<Person>().Where(p => p.Adresse.TelefonPrivat == telefon).ToList() select new PersonTelefon(person, person.Adresse.Type.FindMember("TelefonPrivat")))
                   .Concat
                   (from person in tx.Query<Person>().Where(p => p.Adresse.TelefonGeschaeftlich == telefon).ToList() select new PersonTelefon(person, person.Adresse.Type.FindMember("TelefonGeschaeftlich")))
                   .Concat
                   (from person in tx.Query<Person>().Where(p => p.Adresse.Mobiltelefon == telefon).ToList() select new PersonTelefon(person, person.Adresse.Type.FindMember("Mobiltelefon")));
        }

        public static IQueryable<SchülerBewegung> QuerySchülerBewegungenAlleDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            // Keeps movements whose Schuljahr equals the running school year of the context's
            // school.
            return tx.Query<SchülerBewegung>()
                .Where(bew => bew.Schuljahr == tx.Context.GetSchule(tx).LaufendesSchuljahr);
        }

        public static IQueryable<SchülerBewegung> QuerySchülerBewegungenAktuellDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            // Current means no Abgangsdatum; the next method takes the complement.
            return tx.QuerySchülerBewegungenAlleDesSchuljahres()
                .Where(bewegung => bewegung.Schüler.Abgangsdatum == null);
        }

        public static IQueryable<SchülerBewegung> QuerySchülerBewegungenAbgegangenDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            return tx.QuerySchülerBewegungenAlleDesSchuljahres()
                .Where(bewegung => bewegung.Schüler.Abgangsdatum != null);
        }

        public static IQueryable<Klasse> QueryKlassenDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            return tx.Query<Klasse>()
                .Where(klasse => klasse.Schuljahr == tx.Context.GetSchule(tx).LaufendesSchuljahr);
        }

        public static IQueryable<Klasse> QueryKlassenNormalDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            // IsNichtFürStatistik != true keeps both false and null, so only an explicit true
            // excludes a class.
            return tx.QueryKlassenDesSchuljahres()
                .Where(klasse => klasse.Stufe != null && klasse.IsNichtFürStatistik != true);
        }

        public static IQueryable<SchülerBewegung> QuerySchülerBewegungenInNormalenKlassen(this ItemContextTransaction<BasisItemContext> tx)
        {
            // Builds on the current movements and applies the same class rules as
            // QueryKlassenNormalDesSchuljahres, with Klasse also required to be set.
            return tx.QuerySchülerBewegungenAktuellDesSchuljahres()
                .Where(bew => bew.Klasse != null && bew.Klasse.Stufe != null && bew.Klasse.IsNichtFürStatistik != true);
        }

        public static IQueryable<LehrerBewegung> QueryLehrerBewegungenAlleDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            return tx.Query<LehrerBewegung>()
                .Where(bew => bew.Schuljahr == tx.Context.GetSchule(tx).LaufendesSchuljahr);
        }

        public static IQueryable<LehrerBewegung> QueryLehrerBewegungenAktuellDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            return tx.QueryLehrerBewegungenAlleDesSchuljahres()
                .Where(bewegung => bewegung.Lehrer.Abgangsdatum == null);
        }

        public static IQueryable<VerwaltungsmitarbeiterBewegung> QueryVerwaltungsmitarbeiterBewegungenAlleDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            return tx.Query<VerwaltungsmitarbeiterBewegung>()
                .Where(bew => bew.Schuljahr == tx.Context.GetSchule(tx).LaufendesSchuljahr);
        }

        public static IQueryable<VerwaltungsmitarbeiterBewegung> QueryVerwaltungsmitarbeiterBewegungenAktuellDesSchuljahres(this ItemContextTransaction<BasisItemContext> tx)
        {
            return tx.QueryVerwaltungsmitarbeiterBewegungenAlleDesSchuljahres()
                .Where(bewegung => bewegung.Verwaltungsmitarbeiter.Abgangsdatum == null);
        }
    }
}
