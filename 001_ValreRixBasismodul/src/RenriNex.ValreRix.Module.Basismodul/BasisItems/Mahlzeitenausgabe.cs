/*
 * Stores per-year meal data for one Schüler as a 372-character string with one slot per day in a
 * 12-month by 31-day grid, so a date maps to slot (Month - 1) * 31 + Day - 1. IsErfasst tests
 * whether a range holds any data, GetZeitraumLength measures the period starting on a date, and
 * GetAnzahl sums the counts of a range. ErfassungszeitraumCollection relies on GetZeitraumLength
 * to split a year.
 */
using System;
using RenriNex.Entities;
namespace RenriNex.ValreRix.Basismodul
{
    [TableName("Mahlzeitenausgabe")]
    public class Mahlzeitenausgabe : BasisItem, IStandardConstructable
    {
        private Nullable<int> jahr;

        [ColumnMember]
        public virtual Nullable<int> Jahr
        {
            get { return jahr; }
            set { this.Set(()=>Jahr, ref jahr, value); }
        }

        public virtual event EventHandler JahrChanged
        {
            add { Events.AddHandler(()=>Jahr, value); }
            remove { Events.RemoveHandler(()=>Jahr, value); }
        }


        private string anzahl;
        /// <summary>
        /// Length 372 fits the 12 × 31 grid; days that do not exist, such as February 30, still
        /// occupy a slot.
        /// </summary>
        [ColumnMember(372)]
        public virtual string Anzahl
        {
            get { return anzahl; }
            set { this.Set(() => Anzahl, ref anzahl, value); }
        }

        public virtual event EventHandler AnzahlChanged
        {
            add { Events.AddHandler(() => Anzahl, value); }
            remove { Events.RemoveHandler(() => Anzahl, value); }
        }

        private Schüler schüler;
        [ManyToOneMember("FK_MAHLZEITENAUSGABE_SCHUELER", ColumnName = "Schueler")]
        public virtual Schüler Schüler
        {
            get { return schüler; }
            set { this.Set(() => this.Schüler, ref schüler, value); }
        }

        public virtual event EventHandler SchülerChanged
        {
            add { Events.AddHandler(() => this.Schüler, value); }
            remove { Events.RemoveHandler(() => this.Schüler, value); }
        }


        public virtual bool IsErfasst(Zeitraum zeitraum)
        {
            if (zeitraum.Start.Year != zeitraum.End.Year || zeitraum.Start.Year != this.jahr)
            {
                throw new ArgumentException("zeitraum");
            }
            if (this.anzahl == null)
            {
                return false;
            }
            // Example: 5 March gives 2 * 31 + 4 = 66, and 31 December gives 371, the last slot.
            int start = (zeitraum.Start.Month - 1) * 31 + zeitraum.Start.Day - 1;
            int end = (zeitraum.End.Month - 1) * 31 + zeitraum.End.Day - 1;
            for (int i = start; i <= end; i++)
            {
                // Any slot other than the LEER marker counts as recorded, ZEITRAUM markers
                // included.
                if (anzahl[i] != ZeitraumMahlzeitenausgabe.LEER)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual int GetZeitraumLength(DateTime startDatum)
        {
            if (startDatum.Year != this.jahr)
            {
                throw new ArgumentException("start");
            }
            if (this.anzahl == null)
            {
                return 0;
            }
            int start = (startDatum.Month - 1) * 31 + startDatum.Day - 1;
            // An unrecorded start day yields 0, which the collection treats as no period starting
            // on that day.
            if (anzahl[start] == ZeitraumMahlzeitenausgabe.LEER)
            {
                return 0;
            }
            if (anzahl[start] == ZeitraumMahlzeitenausgabe.ZEITRAUM)
            {
                // A ZEITRAUM slot that follows another ZEITRAUM slot lies inside a run, so only
                // the first slot of a run is accepted as a start.
                if (start > 0 && anzahl[start - 1] == ZeitraumMahlzeitenausgabe.ZEITRAUM)
                {
                    throw new ArgumentException("Datum liegt Mitten in einem Zeitraum");
                }
                // result starts at 1 and the loop also counts the start slot, so a run of k
                // ZEITRAUM slots yields k + 1. For example, slots 10 to 12 marked and slot 13
                // unmarked gives 4.
                int result = 1;
                for (int i = start; i < 372; i++)
                {
                    if (anzahl[i] != ZeitraumMahlzeitenausgabe.ZEITRAUM)
                    {
                        break;
                    }
                    result++;
                }
                return result;
            }
            else
            {
                // Any other character is a single-day entry of length 1.
                return 1;
            }
        }

        public virtual Nullable<int> GetAnzahl(Zeitraum zeitraum)
        {
            int start = (zeitraum.Start.Month - 1) * 31 + zeitraum.Start.Day - 1;
            int end = (zeitraum.End.Month - 1) * 31 + zeitraum.End.Day - 1;
            if (Anzahl != null)
            {
                if (zeitraum.Taggleich)
                {
                    char c = Anzahl[(zeitraum.Start.Month - 1) * 31 + zeitraum.Start.Day - 1];
                    if (c == ZeitraumMahlzeitenausgabe.LEER || c == ZeitraumMahlzeitenausgabe.ZEITRAUM)
                    {
                        return null;
                    }
                    else
                    {
                        // The character's numeric code itself is the count for that day.
                        return (int)c;
                    }
                }
                else
                {
                    int result = 0;
                    bool all = false;
                    int sum = 0;
                    // LEER and ZEITRAUM slots are skipped; all records whether any count was
                    // found, so a range holding only markers returns null instead of 0.
                    for (int i = start; i <= end; i++)
                    {
                        if (Anzahl[i] != ZeitraumMahlzeitenausgabe.LEER && Anzahl[i] != ZeitraumMahlzeitenausgabe.ZEITRAUM)
                        {
                            sum += Anzahl[i];
                            all = true;
                        }
                    }
                    result += sum;
                    if (!all)
                    {
                        return null;
                    }
                    else
                    {
                        return result;
                    }
                }
            }
            else
            {
                return null;
            }
        }

     
    }
}
