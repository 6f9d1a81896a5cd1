/*
 * Holds an ordered from/to date pair plus the range the to-date picker should offer, and returns
 * it as a Zeitraum. Setting the start resets the end date and the picker range; setting an end
 * date before the start pulls the start back to it.
 */
using System;
using RenriNex.ValreRix.Database;
using RenriNex.ViewModels;
using System.Linq.Expressions;

namespace RenriNex.ValreRix.Basismodul
{
    public class DateRangeViewModel : ViewViewModel
    {
        public DateRangeViewModel(ViewModel owner, BundeslandInfo bundeslandInfo = null, bool preferWholeMonth = false) : base(owner)
        {
            this.bundeslandInfo = bundeslandInfo;
            this.preferWholeMonth = preferWholeMonth;

            DatumVon = DateTime.Now;
            DatumBis = DateTime.Now;
        }

        public DateTime DatumVon
        {
            get { return Store.Get(() => DatumVon); }
            set
            {
                Store.Set(() => DatumVon, value);
                // Every new start resets the end to the same day, so a caller setting both must
                // set DatumVon first.
                DatumBis = value;

                BisDisplayDateStart = value;
                // The picker range ends on 31 December, or, when a BundeslandInfo gives a school
                // year for the date other than its calendar year, on the day before the school
                // year starting in value.Year.
                if (bundeslandInfo != null)
                {
                    if (bundeslandInfo.GetSchuljahrByDate(value) == value.Year)
                    {
                        BisDisplayDateEnd = new DateTime(value.Year, 12, 31);
                    }
                    else
                    {
                        BisDisplayDateEnd = bundeslandInfo.GetStartSchuljahr(value.Year).AddDays(-1);
                    }
                }
                else
                {
                    BisDisplayDateEnd = new DateTime(value.Year, 12, 31);
                }

                // With preferWholeMonth, a first-of-month start selects the whole month: 1 March
                // plus one month minus one day gives 31 March.
                if (preferWholeMonth && value.Day == 1) 
                {
                    DatumBis = value.AddMonths(1).AddDays(-1);
                }
                
            }
        }

        public DateTime DatumBis
        {
            get { return Store.Get(() => DatumBis); }
            set
            {
                Store.Set(() => DatumBis, value);
                if (value < DatumVon)
                {
                    // Setting DatumVon also sets DatumBis to the same value, which then no longer
                    // lies before DatumVon, so the recursion stops.
                    DatumVon = value;
                }
            }
        }

        public DateTime? BisDisplayDateStart 
        {
            get { return Store.Get(() => BisDisplayDateStart); }
            set { Store.Set(() => BisDisplayDateStart, value); }
        }

        public DateTime? BisDisplayDateEnd 
        {
            get { return Store.Get(() => BisDisplayDateEnd); }
            set { Store.Set(() => BisDisplayDateEnd, value);  }
        }

        public Zeitraum Value { get { return new Zeitraum(DatumVon, DatumBis); } }

        /// <summary>
        /// Called in March, this selects 1 February through the last day of February; January falls
        /// back to December of the previous year through AddMonths.
        /// </summary>
        internal void SetVorigerMonat()
        {
            var now = DateTime.Now;
            var prev = now.AddMonths(-1);

            var start = new DateTime(prev.Year, prev.Month, 1);

            DatumVon = start;
            DatumBis = start.AddMonths(1).AddDays(-1);
        }

        private readonly BundeslandInfo bundeslandInfo;
        private readonly bool preferWholeMonth;
    }
}
