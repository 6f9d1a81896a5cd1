/*
 * Evaluates one Lehrer against the statistics period of a given school year. The constructor
 * fetches, from the context's BundeslandInfo, the statistics period for schuljahr and the
 * school-year period for schuljahr - 1. Every property is recomputed from the Lehrer's current
 * data on each read, and nothing is cached. The kind of employment comes from the Id of
 * Beschaeftigungsverh_Saar. Membership tests compare Zugangsdatum and Abgangsdatum with the period
 * bounds, and the age class is taken at the period's end.
 */
using RenriNex.Interop.Gender;


namespace RenriNex.ValreRix.Basismodul
{
	public class LehrerStatistikzeitraum
	{
		private readonly Lehrer lehrer;
		private readonly int schuljahr;
		private readonly Zeitraum zeitraum;
		private readonly Zeitraum zeitraumAbwesenheiten;

		public LehrerStatistikzeitraum(Lehrer lehrer, int schuljahr)
		{
			this.lehrer = lehrer;
			this.schuljahr = schuljahr;
			zeitraum = lehrer.Context.BundeslandInfo.GetStatistikzeitraum(this.schuljahr);
			zeitraumAbwesenheiten = lehrer.Context.BundeslandInfo.GetSchuljahrzeitraum(this.schuljahr - 1);
		}

		public bool IsHauptberuflich
		{
			// A null entry, or any Id outside "0"–"3", makes both IsHauptberuflich and
			// IsStundenweise false.
			get => lehrer.Beschaeftigungsverh_Saar != null && (lehrer.Beschaeftigungsverh_Saar.Id == "1" || lehrer.Beschaeftigungsverh_Saar.Id == "0");
		}
		public bool IsStundenweise
		{
			get => lehrer.Beschaeftigungsverh_Saar != null && (lehrer.Beschaeftigungsverh_Saar.Id == "2" || lehrer.Beschaeftigungsverh_Saar.Id == "3");
		}

		public bool IsLehrerZumStichtag
		{
			get
			{
				// The key date is zeitraum.End, and a missing date sets no limit. A teacher counts
				// if they joined on or before End and had not left by End. Leaving exactly on End
				// already counts as gone.
				if(lehrer.Zugangsdatum != null && lehrer.Zugangsdatum.Value > zeitraum.End)
					return false;

				if(lehrer.Abgangsdatum != null && lehrer.Abgangsdatum.Value <= zeitraum.End)
					return false;

				return true;
			}
		}

		public bool IsAusländischerLehrerHauptberuflichOderStundenweiseZumStichtag
		{
			get
			{
				if(!IsLehrerZumStichtag)
					return false;

				// Teachers who are neither hauptberuflich nor stundenweise are excluded. A null
				// Nationalität also gives false, and any Id other than "000" gives true.
				if(!IsHauptberuflich && !IsStundenweise)
					return false;

				if(lehrer.Nationalität == null)
					return false;

				return lehrer.Nationalität.Id != "000";
			}
		}

		public bool IsLehrerHauptberuflichZumStichtag
		{
			get => IsLehrerZumStichtag && IsHauptberuflich;
		}

		public bool IsLehrerStundenweiseZumStichtag
		{
			get => IsLehrerZumStichtag && IsStundenweise;
		}

		/// <summary>
		/// This differs from IsLehrerZumStichtag only in the departure test, which uses Start
		/// instead of End. A teacher who left after Start, even if before End, still counts as in
		/// the period.
		/// </summary>
		public bool IsLehrerImStatistikzeitraum
		{
			get
			{
				if(lehrer.Zugangsdatum != null && lehrer.Zugangsdatum.Value > zeitraum.End)
					return false;

				if(lehrer.Abgangsdatum != null && lehrer.Abgangsdatum.Value <= zeitraum.Start)
					return false;

				return true;
			}
		}

		public bool IsZugegangenHauptberuflich
		{
			get
			{
				if(lehrer.Zugangsdatum != null)
				{
					// The window excludes Start and includes End. A Zugangsdatum equal to Start is
					// therefore not counted as a join within the period.
					if(lehrer.Zugangsdatum.Value > zeitraum.Start && lehrer.Zugangsdatum.Value <= zeitraum.End)
						return IsHauptberuflich;
				}

				return false;
			}
		}

		public StammdatenEintrag Zugangsgrund
		{
			get
			{
				// The result is null unless the teacher counts as a hauptberuflich join in this
				// period, even when lehrer.Zugangsgrund is set.
				if(IsZugegangenHauptberuflich)
					return lehrer.Zugangsgrund;

				return null;
			}
		}

		public bool IsAbgegangenHauptberuflich
		{
			get
			{
				if(lehrer.Abgangsdatum != null)
				{
					// Uses the same window as joins: Start is excluded and End is included.
					if(lehrer.Abgangsdatum.Value > zeitraum.Start && lehrer.Abgangsdatum.Value <= zeitraum.End)
						return IsHauptberuflich;
				}

				return false;
			}
		}

		public StammdatenEintrag Abgangsgrund
		{
			get
			{
				if(IsAbgegangenHauptberuflich)
					return lehrer.Abgangsgrund;

				return null;
			}
		}

		/// <summary>
		/// Returns -1 when the birth date is unknown and 0 for ages up to 24. Classes 1–6 cover
		/// five-year bands from 25 to 54, classes 7–16 cover single years from 55 to 64, and 17
		/// covers 65 and over.
		/// </summary>
		public int AltersklasseLB_TAB2
		{
			get
			{
				// Unbekannt
				if(lehrer.Geburtsdatum == null)
					return -1;

				// Age is counted at zeitraum.End: the difference in years, minus one if the
				// birthday has not yet come that year. Example: born 15.08.1990 with End
				// 31.07.2024 gives 34, then 33 because month 7 is before 8, so the class is 2.
				int age = zeitraum.End.Year - lehrer.Geburtsdatum.Value.Year;
				if(zeitraum.End.Month < lehrer.Geburtsdatum.Value.Month ||
					(zeitraum.End.Month == lehrer.Geburtsdatum.Value.Month && zeitraum.End.Day < lehrer.Geburtsdatum.Value.Day))
					age--;

				// < 25
				if(age <= 24)
				{
					return 0;
				}

				// 25 bis < 30
				if(age >= 25 && age <= 29)
				{
					return 1;
				}

				// 30 bis < 35
				if(age >= 30 && age <= 34)
				{
					return 2;
				}

				// 35 bis < 40
				if(age >= 35 && age <= 39)
				{
					return 3;
				}

				// 40 bis < 45
				if(age >= 40 && age <= 44)
				{
					return 4;
				}

				// 45 bis < 50
				if(age >= 45 && age <= 49)
				{
					return 5;
				}

				// 50 bis < 55
				if(age >= 50 && age <= 54)
				{
					return 6;
				}

				// 55 Jahre
				if(age == 55)
				{
					return 7;
				}

				// 56 Jahre
				if(age == 56)
				{
					return 8;
				}

				// 57 Jahre
				if(age == 57)
				{
					return 9;
				}

				// 58 Jahre
				if(age == 58)
				{
					return 10;
				}

				// 59 Jahre
				if(age == 59)
				{
					return 11;
				}

				// 60 Jahre
				if(age == 60)
				{
					return 12;
				}

				// 61 Jahre
				if(age == 61)
				{
					return 13;
				}

				// 62 Jahre
				if(age == 62)
				{
					return 14;
				}

				// 63 Jahre
				if(age == 63)
				{
					return 15;
				}

				// 64 Jahre
				if(age == 64)
				{
					return 16;
				}

				// Mindestens 65 Jahre
				return 17;
			}
		}

		/// <summary>
		/// This is the previous school year's period, fixed in the constructor. None of the
		/// properties above use it.
		/// </summary>
		public Zeitraum ZeitraumAbwesenheiten => zeitraumAbwesenheiten;
	}
}
