/*
 * Holds one teaching qualification record, a Lehramt catalogue entry plus an optional ordering
 * number, with a change event for each. The event accessors register handlers under the same
 * property expression that the setter passes to Set. ToString falls back to an empty string, so an
 * entry without a Lehramt shows as blank instead of failing.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [TableName("Lehramt")]
    public class LehramtEntity : BasisItem, IStandardConstructable
    {
        protected LehramtEntity()
        {
        }

        private StammdatenEintrag lehramt;
        [StammdatenEintragMember("Lehramt")]
        public virtual StammdatenEintrag Lehramt
        {
            get { return lehramt; }
            set { Set(() => Lehramt, ref lehramt, value); }
        }
        public virtual event EventHandler LehramtChanged
        {
            add { Events.AddHandler(() => Lehramt, value); }
            remove { Events.RemoveHandler(() => Lehramt, value); }
        }

        /// <summary>
        /// Nullable, so a record can exist before its position among a teacher's Lehrämter is
        /// known.
        /// </summary>
        private int? lehramtFolge;
        [ColumnMember]
        public virtual int? LehramtFolge
        {
            get { return lehramtFolge; }
            set { Set(() => LehramtFolge, ref lehramtFolge, value); }
        }
        public virtual event EventHandler LehramFolgeChanged
        {
            add { Events.AddHandler(() => LehramtFolge, value); }
            remove { Events.RemoveHandler(() => LehramtFolge, value); }
        }

        public override string ToString()
        {
            // Uses the field directly; the virtual property is not consulted here.
            if (lehramt == null) return String.Empty;
            return lehramt.Bezeichnung;
        }
    }
}
