/*
 * Stores one absence of a MitarbeiterBewegung with a Grund and an optional date range, and counts
 * the days that actually matter. RelevanteTage and GetRelevanteTage(Zeitraum) both end in the
 * private day loop. That loop drops days the state calendar marks as absent anyway, and weekdays
 * the teacher's LehrerBewegung for that school year marks as not present. IsKurzerkrankung builds
 * on that count. IsImZeitraum and GetZeitraum treat the range as a span that can overlap a
 * Zeitraum.
 */
using System;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
	[TableName("Abwesenheit")]
	public class Abwesenheit : BasisItem, IStandardConstructable
	{
		private StammdatenEintrag grund;
		private MitarbeiterBewegung mitarbeiterBewegung;
		private DateTime? vonDatum;
		private DateTime? bisDatum;
		
		protected Abwesenheit() {}

		[StammdatenEintragMember("Abwesenheitsgrund")]
		public virtual StammdatenEintrag Grund
		{
			get { return grund; }
			set { this.Set(() => Grund, ref grund, value); }
		}
		public virtual event EventHandler GrundChanged
		{
			add { Events.AddHandler(() => Grund, value); }
			remove { Events.RemoveHandler(() => Grund, value); }
		}
		
		[ManyToOneMember("FK_Abwesenheit_MitarbeiterBewegung")]
		public virtual MitarbeiterBewegung MitarbeiterBewegung
		{
			get { return mitarbeiterBewegung; }
			set { this.Set(() => MitarbeiterBewegung, ref mitarbeiterBewegung, value); }
		}
		public virtual event EventHandler MitarbeiterBewegungChanged
		{
			add { Events.AddHandler(() => MitarbeiterBewegung, value); }
			remove { Events.RemoveHandler(() => MitarbeiterBewegung, value); }
		}
		
		[ColumnMember]
		public virtual DateTime? VonDatum
		{
			get { return vonDatum; }
			set { this.Set(() => VonDatum, ref vonDatum, value); }
		}
		public virtual event EventHandler VonDatumChanged
		{
			add { Events.AddHandler(() => VonDatum, value); }
			remove { Events.RemoveHandler(() => VonDatum, value); }
		}

		[ColumnMember]
		public virtual DateTime? BisDatum
		{
			get { return bisDatum; }
			set { this.Set(() => BisDatum, ref bisDatum, value); }
		}
		public virtual event EventHandler BisDatumChanged
		{
			add { Events.AddHandler(() => BisDatum, value); }
			remove { Events.RemoveHandler(() => BisDatum, value); }
		}

		/// <summary>
		/// Gives 0 whenever either date is missing, so an open-ended absence counts no days.
		/// </summary>
		public virtual int RelevanteTage
		{
			get
			{
				if (this.VonDatum.HasValue && this.BisDatum.HasValue)
				{
					return GetRelevanteTage(this.VonDatum.Value, this.BisDatum.Value);
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Counts both ends inclusively: Monday to Wednesday gives (bis - von).Days = 2, so the
		/// loop runs i = 0, 1, 2 over three days. If the teacher is not present on Tuesday, the
		/// result is 2. A reversed range gives 0.
		/// </summary>
		private int GetRelevanteTage(DateTime von, DateTime bis)
		{
			if(von <= bis)
			{
				int relevanteTage = 0;

				for(int i=0; i <= (bis - von).Days; i++)
				{
					DateTime datum = von.AddDays(i);

                    // Calendar days the state info flags as absent anyway are skipped before any
                    // teacher lookup happens.
                    if(this.Context.BundeslandInfo.IsSowiesoNichtAnwesend(datum)) continue;

					int schuljahr = this.Context.BundeslandInfo.GetSchuljahrByDate(datum);

					// Any day not skipped above requires MitarbeiterBewegung to be set and its
					// Person to be a Lehrer, otherwise the cast or the access throws.
					Lehrer lehrer = (Lehrer)this.MitarbeiterBewegung.Person;

					LehrerBewegung laufenderLehrerbewegung = (from b in lehrer.LehrerBewegungen
					                                          where b.Schuljahr == schuljahr
					                                          select b).FirstOrDefault();

					// With no LehrerBewegung for that school year, the day counts. Only Monday to
					// Friday flags are checked, so a weekend day counts unless the calendar check
					// skipped it.
					if(laufenderLehrerbewegung != null)
					{
						// prüfen, ob kein Unterricht stattfindet
						if(laufenderLehrerbewegung.AnwesendMo == false && datum.DayOfWeek == DayOfWeek.Monday) continue;
						if(laufenderLehrerbewegung.AnwesendDi == false && datum.DayOfWeek == DayOfWeek.Tuesday) continue;
						if(laufenderLehrerbewegung.AnwesendMi == false && datum.DayOfWeek == DayOfWeek.Wednesday) continue;
						if(laufenderLehrerbewegung.AnwesendDo == false && datum.DayOfWeek == DayOfWeek.Thursday) continue;
						if(laufenderLehrerbewegung.AnwesendFr == false && datum.DayOfWeek == DayOfWeek.Friday) continue;
					}

					relevanteTage += 1;
				}
				return relevanteTage;
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Clips the absence to the Zeitraum. A missing or out-of-range end takes the Zeitraum
		/// bound, so an open absence counts across the whole period.
		/// </summary>
		public virtual int GetRelevanteTage(Zeitraum zeitraum)
		{
			DateTime von = this.VonDatum.HasValue && this.VonDatum.Value >= zeitraum.Start ? this.VonDatum.Value : zeitraum.Start;
			DateTime bis = this.BisDatum.HasValue && this.BisDatum.Value <= zeitraum.End ? this.BisDatum.Value : zeitraum.End;

		    return GetRelevanteTage(von, bis);
		}

        /// <summary>
        /// Missing dates widen to DateTime.MinValue or MaxValue, so the result is open on that
        /// side.
        /// </summary>
        public virtual Zeitraum GetZeitraum()
        {
            var start = this.VonDatum.HasValue ? this.VonDatum.Value : DateTime.MinValue;
            var end = this.BisDatum.HasValue ? this.BisDatum.Value : DateTime.MaxValue;

		    return new Zeitraum(start, end);
		}

		/// <summary>
		/// Covers three overlap cases: the absence encloses the Zeitraum, or it starts inside it,
		/// or it ends inside it. An absence missing either date is never in range.
		/// </summary>
		public virtual bool IsImZeitraum(Zeitraum zeitraum)
		{
			if(this.VonDatum.HasValue && this.BisDatum.HasValue)
			{
				if(this.VonDatum < zeitraum.Start && this.BisDatum > zeitraum.End)
				{
					return true;
				}
				if(this.VonDatum >= zeitraum.Start && this.VonDatum <= zeitraum.End)
				{
					return true;
				}
				if(this.BisDatum >= zeitraum.Start && this.BisDatum <= zeitraum.End)
				{
					return true;
				}
			}
			return false;
		}

		///<summary>Gibt an, ob es sich bei der Abwesenheit um eine Kurzerkrankung (höchstens 3 relevante Tage) handelt.</summary>
		[PropertyMember]
		public virtual bool IsKurzerkrankung
		{
			get
			{
				// Only a Grund whose Id gives "0" from LeftUntil(".") qualifies, and then only
				// when both dates are set and at most 3 relevant days remain.
				if (this.Grund != null && this.Grund.Id.LeftUntil(".") == "0")
				{
					if (this.VonDatum.HasValue && this.BisDatum.HasValue)
					{
						return RelevanteTage <= 3;
					}
				}
				return false;
			}
		}

		public override string ToString()
		{
			// Formats both dates in short date form, with the Grund after a colon.
			return string.Format("{0:d} - {1:d}: {2}", this.vonDatum, this.bisDatum, this.grund);
		}
	}
}
