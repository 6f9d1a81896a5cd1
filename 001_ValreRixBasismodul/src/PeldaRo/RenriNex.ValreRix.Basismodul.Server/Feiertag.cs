/*
 * Immutable holiday entry holding its date, name, fixed flag and the Bundesland values it applies
 * to; holidays sort by calendar day only.
 */
using System;

namespace RenriNex.ValreRix.Basismodul
{
    public class Feiertag : IComparable<Feiertag>
    {
        private readonly bool isFix;
        private readonly DateTime datum;
        private readonly string name ;
        /// <summary>
        /// The array is stored and handed out as the same reference, so a caller who changes its
        /// elements changes this holiday too.
        /// </summary>
        private readonly FeiertageInBundesland[] bundeslaender ;

        public Feiertag(
            bool isFix,
            DateTime datum,
            string name,
            FeiertageInBundesland[] bundeslaender)
        {
            this.isFix = isFix;
            this.datum = datum;
            this.name = name;
            this.bundeslaender = bundeslaender;
        }

        public string Name
        {
            get { return this.name; }
        }

        public DateTime Datum
        {
            get { return this.datum; }
        }

        public bool IsFix
        {
            get { return this.isFix; }
        }

        public FeiertageInBundesland[] Bundeslaender
        {
            get { return this.bundeslaender; }
        }

        #region IComparable<Feiertag> Member

        /// <summary>
        /// Only the Date part is compared, so two holidays on the same day at different times rank
        /// equal; other is dereferenced directly.
        /// </summary>
        public int CompareTo(Feiertag other)
        {
            return this.datum.Date.CompareTo(other.datum.Date);
        }

        #endregion
    }

}
