/*
 * Persists an optional date range Von to Bis as a Mahlzeitenzuschuss row. Like Mahlzeitenausgabe,
 * it tracks changes through Set and exposes per-property Changed events.
 */
using System;
using RenriNex.Entities;
namespace RenriNex.ValreRix.Basismodul
{
    [TableName("Mahlzeitenzuschuss")]
    public class Mahlzeitenzuschuss : BasisItem, IStandardConstructable
    {
        private Nullable<DateTime> von;

        [ColumnMember]
        public virtual Nullable<DateTime> Von
        {
            get { return von; }
            set { this.Set(() => Von, ref von, value); }
        }

        public virtual event EventHandler VonChanged
        {
            add { Events.AddHandler(() => Von, value); }
            remove { Events.RemoveHandler(() => Von, value); }
        }

        private Nullable<DateTime> bis;

        [ColumnMember]
        public virtual Nullable<DateTime> Bis
        {
            get { return bis; }
            set { this.Set(() => Bis, ref bis, value); }
        }

        public virtual event EventHandler BisChanged
        {
            add { Events.AddHandler(() => Bis, value); }
            remove { Events.RemoveHandler(() => Bis, value); }
        }

        public virtual Zeitraum Zeitraum
        {
            get
            {
                // A Zeitraum is built only when both dates are set; a half-filled range yields
                // null, so callers must check for it.
                if (von.HasValue && bis.HasValue)
                {
                    return new Zeitraum(von.Value, bis.Value);
                }
                else
                {
                    return null;
                }
            }
        }

        public override string ToString()
        {
            // Unset dates print as nothing, since string.Format renders null arguments as empty
            // text.
            return string.Format("{0}  -  {1}", von, bis);
        }
    }
}
