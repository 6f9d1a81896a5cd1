/*
 * Counts meals issued to one class over a date period. The constructor rejects periods that cross
 * a calendar year or a school year. The meal-issue list is filtered to pupils who have a movement
 * record in the class, and each matching record reports its count for the period. The class size
 * and the list of pupils without meals are derived from the same movement records.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// ZeitraumKlasseMahlzeitenausgabe
    /// </summary>
    public class ZeitraumKlasseMahlzeitenausgabe
    {
        #region Felder

        readonly Zeitraum zeitraum;
        readonly int start;
        readonly int end;
        readonly Klasse klasse;
        readonly IEnumerable<Mahlzeitenausgabe> ausgaben;

        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public ZeitraumKlasseMahlzeitenausgabe(Zeitraum zeitraum, Klasse klasse, IEnumerable<Mahlzeitenausgabe> ausgaben)
        {
            this.zeitraum = zeitraum;
            this.klasse = klasse;
            this.ausgaben = ausgaben;

            // Rejects a period whose start and end fall in different calendar years.
            if(zeitraum.Start.Year != zeitraum.End.Year)
            {
                throw new ArgumentException(nameof(zeitraum));
            }

            BasisItemContext basisItemContext = klasse.Context;

            // The school year is looked up through the class's context, so a period crossing the
            // school-year boundary within one calendar year is rejected too.
            if(basisItemContext.BundeslandInfo.GetSchuljahrByDate(zeitraum.Start) != basisItemContext.BundeslandInfo.GetSchuljahrByDate(zeitraum.End))
            {
                throw new ArgumentException("zeitraum nicht innerhalb eines Schuljahres");
            }

            // Day index with every month counted as 31 days, zero-based: 5 March gives (3 - 1) *
            // 31 + 5 - 1 = 66.
            start = (zeitraum.Start.Month - 1) * 31 + zeitraum.Start.Day - 1;
            end = (zeitraum.End.Month - 1) * 31 + zeitraum.End.Day - 1;
        }

        /// <summary>
        /// Klasse
        /// </summary>
        public Klasse Klasse => klasse;

        /// <summary>
        /// Klassenstärke
        /// </summary>
        public int Klassenstärke
        {
            get
            {
                // Counts movement records, not distinct pupils, keeping those whose pupil has no
                // leaving date or leaves on or after the period start.
                return klasse.SchülerBewegungenAlle
                    .Where(bew => bew.Schüler.Abgangsdatum == null || bew.Schüler.Abgangsdatum >= zeitraum.Start)
                    .Count();
            }
        }

        /// <summary>
        /// SchülersOhneMahlzeit
        /// </summary>
        public IEnumerable<Schüler> SchülersOhneMahlzeit
        {
            get
            {
                // Only pupils whose issue record reports exactly 0 are listed; a pupil with no
                // record gets null from GetAnzahl and is not included.
                return klasse.SchülerBewegungenAlle
                    .Select(bew => bew.Schüler)
                    .Where(s => GetAnzahl(s) == 0)
                    .ToList();
            }
        }

        /// <summary>
        /// Anzahl
        /// </summary>
        public int? Anzahl
        {
            get
            {
                int anzahl = 0;
                bool anzahlHasValue = false;

                foreach(Mahlzeitenausgabe ausgabe in ausgaben)
                {
                    if(ausgabe == null)
                    {
                        continue;
                    }

                    // SchülerBewegung suchen, ob Schüler der Klasse angehört
                    SchülerBewegung schülerBewegung = klasse.SchülerBewegungenAlle.FirstOrDefault(bew => bew.Schüler == ausgabe.Schüler);

                    // Issues for pupils without a movement record in this class are skipped.
                    if(schülerBewegung == null)
                    {
                        continue;
                    }

                    int? add = ausgabe.GetAnzahl(zeitraum);

                    anzahl += add ?? 0;
                    // A null count adds nothing, but one non-null count, even 0, makes the total
                    // non-null.
                    anzahlHasValue |= add.HasValue;
                }

                if (!anzahlHasValue)
                {
                    return null;
                }
                else
                {
                    return anzahl;
                }
            }
        }

        int? GetAnzahl(Schüler schüler)
        {
            // Takes the first issue record for the pupil; any further records for the same pupil
            // are ignored.
            var ausgabe = ausgaben.FirstOrDefault(a => a != null && a.Schüler == schüler);

            if (ausgabe != null)
            {
                return ausgabe.GetAnzahl(zeitraum);
            }
            else
            {
                return null;
            }
        }
    }
}
