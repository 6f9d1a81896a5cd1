/*
 * Persisted record of a decimal Stundenzahl and an Art from the AEF-Grund entries, tied to one
 * LehrerBewegung and mapped to table AEF. Each property writes through Set with a lambda naming
 * the property. The matching Changed event adds or removes handlers in Events under the same
 * lambda, so subscribers are keyed to the property that Set writes. Outside code cannot use the
 * protected constructor.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	///<summary>Anrechnungsstundenfaktor</summary>
	[TableName("AEF")]
	public class AEF : BasisItem, IStandardConstructable
	{
		private LehrerBewegung lehrerBewegung;
		private StammdatenEintrag art;
		private decimal? stundenzahl;
		
		protected AEF() {}

		[ManyToOneMember("FK_AEF_LehrerBewegung")]
		public virtual LehrerBewegung LehrerBewegung
		{
			get { return lehrerBewegung; }
			set { this.Set(() => LehrerBewegung, ref lehrerBewegung, value); }
		}
		public virtual event EventHandler LehrerBewegungChanged
		{
			add { Events.AddHandler(() => LehrerBewegung, value); }
			remove { Events.RemoveHandler(() => LehrerBewegung, value); }
		}

		/// <summary>
		/// Art only accepts entries from the master-data list named AEF-Grund.
		/// </summary>
		[StammdatenEintragMember("AEF-Grund")]
		public virtual StammdatenEintrag Art
		{
			get { return art; }
			set { this.Set(() => Art, ref this.art, value); }
		}
		public virtual event EventHandler ArtChanged
		{
			add { Events.AddHandler(() => Art, value); }
			remove { Events.RemoveHandler(() => Art, value); }
		}
		
		/// <summary>
		/// Nullable, so a missing hour count stays distinct from zero.
		/// </summary>
		[ColumnMember]
		public virtual decimal? Stundenzahl
		{
			get { return stundenzahl; }
			set { this.Set(() => Stundenzahl, ref this.stundenzahl, value); }
		}
		public virtual event EventHandler StundenzahlChanged
		{
			add { Events.AddHandler(() => Stundenzahl, value); }
			remove { Events.RemoveHandler(() => Stundenzahl, value); }
		}
	}
}
