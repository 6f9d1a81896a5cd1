/*
 * Maps one row of the Verfuegbar table: a decimal number of hours of a given kind, linked to a
 * single LehrerBewegung. Each property stores its value through the inherited Set and registers
 * Changed handlers in Events under the same property expression.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("Verfuegbar")]
	public class Verfuegbar : BasisItem, IStandardConstructable
	{
        private LehrerBewegung lehrerBewegung;
        private StammdatenEintrag art;
        private decimal? stundenzahl;
		#region Constructor/Destructor
		protected Verfuegbar()
		{
		}
		#endregion

        #region Virtual Properties
        /// <summary>
        /// Many-to-one reference persisted through the named foreign key, so many rows of this kind
        /// can point at the same LehrerBewegung.
        /// </summary>
        [ManyToOneMember("FK_Verfuegbar_LehrerBewegung")]
        public virtual LehrerBewegung LehrerBewegung
        {
            get { return lehrerBewegung; }
            set { Set(() => LehrerBewegung, ref lehrerBewegung, value); }
        }
        public virtual event EventHandler LehrerBewegungChanged
        {
            add { Events.AddHandler(() => LehrerBewegung, value); }
            remove { Events.RemoveHandler(() => LehrerBewegung, value); }
        }

        /// <summary>
        /// The kind is restricted to master-data entries of the category named in the attribute.
        /// </summary>
        [StammdatenEintragMember("Verfügbare_Stunden")]
        public virtual StammdatenEintrag Art
        {
            get { return art; }
            set { Set(() => Art, ref art, value); }
        }
        public virtual event EventHandler ArtChanged
        {
            add { Events.AddHandler(() => Art, value); }
            remove { Events.RemoveHandler(() => Art, value); }
        }

        /// <summary>
        /// Nullable, so a missing hour count stays null rather than being stored as zero.
        /// </summary>
        [ColumnMember]
        public virtual decimal? Stundenzahl
        {
            get { return stundenzahl; }
            set { Set(() => Stundenzahl, ref stundenzahl, value); }
        }
        public virtual event EventHandler StundenzahlChanged
        {
            add { Events.AddHandler(() => Stundenzahl, value); }
            remove { Events.RemoveHandler(() => Stundenzahl, value); }
        }
        #endregion

    }
}
