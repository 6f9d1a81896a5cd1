/*
 * Stores a billing period as a row of the Abrechnungszeitraum table: optional start and end dates,
 * two nullable amounts, and the Rechnung items linked through FK_RECHNUNG_ABRECHZEIT. Every column
 * setter goes through the inherited Set helper. Each matching ...Changed event registers its
 * handlers under the same property expression, so a handler added to VonChanged belongs to Von.
 * Zeitraum turns the two dates into a range only when both are present.
 */
using System;

using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("Abrechnungszeitraum")]
	public class Abrechnungszeitraum : BasisItem, IStandardConstructable
	{
		private DateTime? von;
		private DateTime? bis;
		/// <summary>
		/// Created when the object is built and never reassigned here. With no setter, callers
		/// change its contents instead of replacing it.
		/// </summary>
		private ItemCollection<Rechnung> rechnungen = new ItemCollection<Rechnung>();
		private decimal? grundpreis;
		private decimal? eigenanteilGrundpreis;

		[ColumnMember]
		public virtual DateTime? Von
		{
			get { return this.von; }
			set { this.Set(() => this.Von, ref this.von, value); }
		}
		public virtual event EventHandler VonChanged
		{
			add { this.Events.AddHandler(() => this.Von, value); }
			remove { this.Events.RemoveHandler(() => this.Von, value); }
		}

		[ColumnMember]
		public virtual DateTime? Bis
		{
			get { return this.bis; }
			set { this.Set(() => this.Bis, ref this.bis, value); }
		}
		public virtual event EventHandler BisChanged
		{
			add { this.Events.AddHandler(() => this.Bis, value); }
			remove { this.Events.RemoveHandler(() => this.Bis, value); }
		}

		[OneToManyMember("FK_RECHNUNG_ABRECHZEIT")]
		public virtual ItemCollection<Rechnung> Rechnungen
		{
			get { return this.rechnungen; }
		}

		[ColumnMember]
		public virtual decimal? Grundpreis
		{
			get { return this.grundpreis; }
			set { this.Set(() => this.Grundpreis, ref this.grundpreis, value); }
		}
		public virtual event EventHandler GrundpreisChanged
		{
			add { this.Events.AddHandler(() => this.Grundpreis, value); }
			remove { this.Events.RemoveHandler(() => this.Grundpreis, value); }
		}

		[ColumnMember]
		public virtual decimal? EigenanteilGrundpreis
		{
			get { return this.eigenanteilGrundpreis; }
			set { this.Set(() => this.EigenanteilGrundpreis, ref this.eigenanteilGrundpreis, value); }
		}
		public virtual event EventHandler EigenanteilGrundpreisChanged
		{
			add { this.Events.AddHandler(() => this.EigenanteilGrundpreis, value); }
			remove { this.Events.RemoveHandler(() => this.EigenanteilGrundpreis, value); }
		}

		/// <summary>
		/// Returns null if either date is missing. Each read builds a new Zeitraum, so two reads
		/// give two distinct objects.
		/// </summary>
		public virtual Zeitraum Zeitraum
		{
			get
			{
				if (this.von.HasValue && this.bis.HasValue)
				{
					return new Zeitraum(this.von.Value, this.bis.Value);
				}
				return null;
			}
		}

		/// <summary>
		/// Both dates use the current culture's short date pattern. A missing date prints as empty
		/// text, leaving only "bis" and the other date.
		/// </summary>
		public override string ToString()
		{
			return $"{this.von:d} bis {this.bis:d}";
		}
	}
}
