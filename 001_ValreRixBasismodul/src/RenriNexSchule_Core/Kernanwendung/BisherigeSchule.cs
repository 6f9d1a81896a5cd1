/*
 * Records a previously attended school by name, with optional start and end dates, mapped to table
 * BisherigeSchule. Each property stores through Set and exposes a Changed event registered in
 * Events under that property.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("BisherigeSchule")]
	public class BisherigeSchule : BasisItem, IStandardConstructable
	{
		private string schule;
		private DateTime? von;
		private DateTime? bis;
		
		protected BisherigeSchule() {}

		[ColumnMember(200)]
		public virtual string Schule
		{
			get { return schule; }
			set { this.Set(() => Schule, ref schule, value); }
		}
		public virtual event EventHandler SchuleChanged
		{
			add { Events.AddHandler(() => Schule, value); }
			remove { Events.RemoveHandler(() => Schule, value); }
		}

		[ColumnMember]
		public virtual DateTime? Von
		{
			get { return von; }
			set { this.Set(() => Von, ref von, value); }
		}
		public virtual event EventHandler VonChanged
		{
			add { Events.AddHandler(() => Von, value); }
			remove { Events.RemoveHandler(() => Von, value); }
		}
		
		[ColumnMember]
		public virtual DateTime? Bis
		{
			get { return bis; }
			set { this.Set(() => Bis, ref bis, value); }
		}
		public virtual event EventHandler BisChanged
		{
			add { Events.AddHandler(() => Bis, value); }
			remove { Events.RemoveHandler(() => Bis, value); }
		}

		/// <summary>
		/// Shows the name followed by both dates in short date form in parentheses. Missing dates
		/// appear empty, as in "Grundschule ( - )".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} ({1:d} - {2:d})", this.schule, this.von, this.bis);
		}
	}
}
