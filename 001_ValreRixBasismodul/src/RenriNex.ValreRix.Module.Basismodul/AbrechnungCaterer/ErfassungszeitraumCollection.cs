/*
 * Cuts one year into consecutive Erfassungszeiträume, read from the slot strings of
 * Mahlzeitenausgabe entries that must all share one Jahr. The constructor walks the calendar from
 * January 1. For each day it asks the entries through GetZeitraumLength how long the period
 * starting there is, then jumps past that period.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
namespace RenriNex.ValreRix.Basismodul
{
    public class ErfassungszeitraumCollection : IEnumerable<Zeitraum>
    {
        private readonly int jahr;
        private readonly List<Zeitraum> zeiträume = new List<Zeitraum>();

        public ErfassungszeitraumCollection(IEnumerable<Mahlzeitenausgabe> ausgaben)
        {
            if (ausgaben.Count() > 0)
            {
                jahr = ausgaben.First().Jahr.Value;
                if (ausgaben.Any(ausgabe => ausgabe.Jahr != jahr))
                {
                    throw new ArgumentException("ausgaben: Jahr inkonsistent");
                }
                DateTime start = new DateTime(jahr, 1, 1);
                while (start < new DateTime(jahr + 1, 1, 1))
                {
                    // Days on which no entry reports a length are skipped one at a time, so gaps
                    // produce no period.
                    var ausgabe = ausgaben.FirstOrDefault(a => a.GetZeitraumLength(start) > 0 );
                    if (ausgabe == null)
                    {
                        start = start.AddDays(1);
                        continue;
                    }
                    int length = ausgabe.GetZeitraumLength(start);
                    // Every entry with data on this day must report the same length, otherwise
                    // construction fails.
                    if (ausgaben.Any(a => a.GetZeitraumLength(start) > 0 && a.GetZeitraumLength(start) != length))
                    {
                        throw new ArgumentException("ausgaben: Zeiträume inkonsistent");
                    }
                    // Example: a length of 3 starting January 1 adds January 1 to January 3, and
                    // the walk continues at January 4.
                    zeiträume.Add(new Zeitraum(start, start.AddDays(length - 1)));
                    start = start.AddDays(length);
                }
            }
        }

        public bool IsCompatible(Zeitraum zeitraum)
        {
            return zeiträume.All(z => !z.HasEchteÜberschneidung(zeitraum));
        }

        public Zeitraum GetCompatible(Zeitraum zeitraum)
        {
            // Returns the stored period with the earliest Start that truly overlaps the argument;
            // First throws when none does.
            return zeiträume.Where(z => z.HasEchteÜberschneidung(zeitraum)).OrderBy(z => z.Start).First();
        }

        #region IEnumerable<Zeitraum> Members

        public IEnumerator<Zeitraum> GetEnumerator()
        {
            return this.zeiträume.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
