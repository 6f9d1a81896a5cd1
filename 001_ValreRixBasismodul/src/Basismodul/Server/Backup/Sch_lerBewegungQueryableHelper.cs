/*
 * Narrows SchülerBewegung sequences by school year, class stage, class partition and departure
 * state as chainable extension filters. Most filters come in pairs: an IQueryable form whose
 * lambda the query provider translates, and an IEnumerable form applying the same rule to
 * movements already in memory. Nullable-argument overloads return the input unchanged on null and
 * otherwise forward to the non-null overload. The school-year filters use the transaction only to
 * open a second query over all movements for a per-student latest-movement test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    public static class SchülerBewegungQueryableHelper
    {
        /// <summary>
        /// Each movement is compared with the running year of its own Mandant, so movements of
        /// several Mandanten can be filtered in one query.
        /// </summary>
        public static IQueryable<SchülerBewegung> WhereAktuellesSchuljahr(this IQueryable<SchülerBewegung> bewegungen)
        {
            return bewegungen.Where(bew => bew.Schuljahr == bew.Mandant.LaufendesSchuljahr);
        }

        /// <summary>
        /// Keeps a movement only if it is in the given year and no movement of the same student has
        /// a later year. Example: a student with movements in years 5 and 6 yields nothing for
        /// schuljahr 5, because the year-6 movement fails the All test. Two movements of one
        /// student in the same latest year are both kept.
        /// </summary>
        public static IQueryable<SchülerBewegung> WhereSchuljahr(this IQueryable<SchülerBewegung> bewegungen, int schuljahr, ItemContextTransaction<BasisItemContext> tx)
        {
            return bewegungen.Where(bew => bew.Schuljahr == schuljahr)
                             .Where(bew => tx.Query<SchülerBewegung>().All(b => b.Schüler.Id != bew.Schüler.Id || b.Schuljahr <= bew.Schuljahr)); // keine neuere SchülerBewegung vorhanden
        }

        /// <summary>
        /// Keeps the latest movements of students whose newest year differs from their Mandant's
        /// running year, using the same All test as WhereSchuljahr.
        /// </summary>
        public static IQueryable<SchülerBewegung> WhereEhemalig(this IQueryable<SchülerBewegung> bewegungen, ItemContextTransaction<BasisItemContext> tx)
        {
            return bewegungen.Where(bew => bew.Schuljahr != bew.Mandant.LaufendesSchuljahr)
                             .Where(bew => tx.Query<SchülerBewegung>().All(v => v.Schüler.Id != bew.Schüler.Id || v.Schuljahr <= bew.Schuljahr));
        }

        /// <summary>
        /// A null year selects the former-students partition; any value selects that year's latest
        /// movements.
        /// </summary>
        public static IQueryable<SchülerBewegung> WhereSchuljahrParitition(this IQueryable<SchülerBewegung> bewegungen, int? schuljahr, ItemContextTransaction<BasisItemContext> tx)
        {
            return schuljahr == null ? bewegungen.WhereEhemalig(tx) : bewegungen.WhereSchuljahr(schuljahr.Value, tx);
        }

        public static IQueryable<SchülerBewegung> WhereKlassenstufe(this IQueryable<SchülerBewegung> bewegungen, IEnumerable<Klassenstufe> klassenstufen)
        {
            // The stages are copied into an array so the predicates capture a fixed collection
            // instead of the caller's sequence.
            var klassenstufenLinq = klassenstufen.ToArray(); // Sonderfall Bewerber folgt

            // With Bewerber requested, a classless movement with a null KlassenstufeWennKlasseNull
            // also matches. Example: stages {Bewerber, X} keep such a movement, which the branch
            // below would drop.
            if (klassenstufen.Contains(Klassenstufe.Bewerber)) // Sonderfall: Bewerber ist in der Query-Collection enthalten
            {
                // A movement with a class is judged only by its class's stage; the fallback stage
                // applies only when Klasse is null.
                return bewegungen.Where(bew => (bew.Klasse != null && klassenstufenLinq.Contains(bew.Klasse.Stufe))
                                            || (bew.Klasse == null && (klassenstufenLinq.Contains(bew.KlassenstufeWennKlasseNull) || bew.KlassenstufeWennKlasseNull == null)));
            }

            return bewegungen.Where(bew => (bew.Klasse != null && klassenstufenLinq.Contains(bew.Klasse.Stufe))
                                         || (bew.Klasse == null && klassenstufenLinq.Contains(bew.KlassenstufeWennKlasseNull)));
        }

        public static IQueryable<SchülerBewegung> WhereKlassenstufe(this IQueryable<SchülerBewegung> bewegungen, Klassenstufe klassenstufe)
        {
            // One-stage form of the same rule: a null fallback stage counts as Bewerber.
            if (klassenstufe == Klassenstufe.Bewerber) // Sonderfall: Bewerber
            {
                return bewegungen.Where(bew => (bew.Klasse != null && bew.Klasse.Stufe == klassenstufe)
                                            || (bew.Klasse == null && (bew.KlassenstufeWennKlasseNull == klassenstufe || bew.KlassenstufeWennKlasseNull == null)));
            }

            return bewegungen.Where(bew => (bew.Klasse != null && bew.Klasse.Stufe == klassenstufe)
                                         || (bew.Klasse == null && bew.KlassenstufeWennKlasseNull == klassenstufe));
        }

        public static IQueryable<SchülerBewegung> WhereKlassenstufe(this IQueryable<SchülerBewegung> bewegungen, Klassenstufe? klassenstufe)
        {
            // A null stage applies no stage filter.
            return klassenstufe != null ? bewegungen.WhereKlassenstufe(klassenstufe.Value) : bewegungen;
        }

        public static IQueryable<SchülerBewegung> WhereKlassenstufePartition(this IQueryable<SchülerBewegung> bewegungen, KlassenstufePartition ksp)
        {
            // Unlike WhereKlassenstufe, a partition matches only classless movements and also
            // requires the partition's school year.
            if (ksp.Klassenstufe == Klassenstufe.Bewerber)
            {
                return bewegungen.Where(bewegung => bewegung.Klasse == null && (bewegung.KlassenstufeWennKlasseNull == ksp.Klassenstufe || bewegung.KlassenstufeWennKlasseNull == null) && bewegung.Schuljahr == ksp.Schuljahr);
            }

            return bewegungen.Where(bewegung => bewegung.Klasse == null && bewegung.KlassenstufeWennKlasseNull == ksp.Klassenstufe && bewegung.Schuljahr == ksp.Schuljahr);
        }

        public static IEnumerable<SchülerBewegung> WhereKlassenstufePartition(this IEnumerable<SchülerBewegung> bewegungen, KlassenstufePartition ksp)
        {
            // Folds the Bewerber case into a single predicate, giving the same result as the
            // queryable overload.
            return bewegungen.Where(bewegung => bewegung.Klasse == null && (bewegung.KlassenstufeWennKlasseNull == ksp.Klassenstufe || (ksp.Klassenstufe == Klassenstufe.Bewerber && bewegung.KlassenstufeWennKlasseNull == null)) && bewegung.Schuljahr == ksp.Schuljahr);
        }

        public static IQueryable<SchülerBewegung> WhereKlassePartition(this IQueryable<SchülerBewegung> bewegungen, KlassePartition kp)
        {
            // A null partition leaves the sequence unfiltered.
            if (kp != null)
            {
                // A partition names either a concrete class, matched by equality, or, when its
                // class is null, a stage-and-year partition of classless movements.
                if (kp.Klasse != null)
                {
                    return bewegungen.Where(bewegung => bewegung.Klasse == kp.Klasse);
                }

                return bewegungen.WhereKlassenstufePartition(kp.KlassenstufePartitionWennKlasseNull);
            }

            return bewegungen;
        }

        public static IEnumerable<SchülerBewegung> WhereKlassePartition(this IEnumerable<SchülerBewegung> bewegungen, KlassePartition kp)
        {
            if (kp != null)
            {
                if (kp.Klasse != null)
                {
                    return bewegungen.Where(bewegung => bewegung.Klasse == kp.Klasse);
                }

                return bewegungen.WhereKlassenstufePartition(kp.KlassenstufePartitionWennKlasseNull);
            }

            return bewegungen;
        }

        public static IQueryable<SchülerBewegung> WhereAbgegangenePartition(this IQueryable<SchülerBewegung> bewegungen, bool isAbgegangen)
        {
            // Departed means the student has an Abgangsdatum, whatever the movement's year.
            if (isAbgegangen)
            {
                return bewegungen.Where(bew => bew.Schüler.Abgangsdatum != null);
            }

            return bewegungen.Where(bew => bew.Schüler.Abgangsdatum == null);
        }

        public static IEnumerable<SchülerBewegung> WhereAbgegangenePartition(this IEnumerable<SchülerBewegung> bewegungen, bool isAbgegangen)
        {
            if (isAbgegangen)
            {
                // HasValue tests the same condition as the null comparisons in the queryable
                // overload.
                return bewegungen.Where(bew => bew.Schüler.Abgangsdatum.HasValue);
            }
            else
            {
                return bewegungen.Where(bew => !bew.Schüler.Abgangsdatum.HasValue);
            }
        }

        public static IQueryable<SchülerBewegung> WhereAbgegangenePartition(this IQueryable<SchülerBewegung> bewegungen, bool? isAbgegangen)
        {
            // A null flag keeps departed and current students alike.
            return isAbgegangen == null ? bewegungen : bewegungen.WhereAbgegangenePartition(isAbgegangen.Value);
        }

        public static IEnumerable<SchülerBewegung> WhereAbgegangenePartition(this IEnumerable<SchülerBewegung> bewegungen, bool? isAbgegangen)
        {
            return isAbgegangen == null ? bewegungen : bewegungen.WhereAbgegangenePartition(isAbgegangen.Value);
        }

        /// <summary>
        /// WhereAbgegangen keeps students with an Abgangsdatum; WhereAktuell below is its
        /// complement.
        /// </summary>
        public static IQueryable<SchülerBewegung> WhereAbgegangen(this IQueryable<SchülerBewegung> bewegungen)
        {
            return bewegungen.WhereAbgegangenePartition(true);
        }

        public static IEnumerable<SchülerBewegung> WhereAbgegangen(this IEnumerable<SchülerBewegung> bewegungen)
        {
            return bewegungen.WhereAbgegangenePartition(true);
        }

        public static IQueryable<SchülerBewegung> WhereAktuell(this IQueryable<SchülerBewegung> bewegungen)
        {
            return bewegungen.WhereAbgegangenePartition(false);
        }

        public static IEnumerable<SchülerBewegung> WhereAktuell(this IEnumerable<SchülerBewegung> bewegungen)
        {
            return bewegungen.WhereAbgegangenePartition(false);
        }
    }
}
