/*
 * Answers calendar questions for a Bundesland: school-holiday days, public holidays, school-year
 * start and end, and the statistics period of a school year. Ferien periods come from an embedded
 * JSON list that the static constructor parses once into a shared sequence, while the statistics
 * cut-off days live in a per-instance table filled by the constructor. Raw school-year bounds come
 * from two year-by-year lookups, and the public start and end methods then step forward or back
 * over Saturdays, Sundays and the days IsFeiertag reports. Only Saarland has data; the school-year
 * and statistics methods throw NotImplementedException for any other Bundesland.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// The bundesland field selects the branch in the school-year and statistics lookups; the
    /// Ferien list and the holiday check do not depend on it.
    /// </summary>
    public class BundeslandInfo
    {
        private readonly Bundesland bundesland;
        /// <summary>
        /// JSON array of Ferien periods. Some entries carry a T00:00 time and some only a date, and
        /// both parse to midnight, so each End is midnight of the period's last day.
        /// </summary>
        private const string ferien =
            @"[{""start"":""2017-02-27T00:00"",""end"":""2017-03-05T00:00"",""year"":2017,""stateCode"":""SL"",""name"":""winterferien"",""slug"":""winterferien-2017-SL""},{""start"":""2017-04-10T00:00"",""end"":""2017-04-23T00:00"",""year"":2017,""stateCode"":""SL"",""name"":""osterferien"",""slug"":""osterferien-2017-SL""},{""start"":""2017-07-03T00:00"",""end"":""2017-08-15T00:00"",""year"":2017,""stateCode"":""SL"",""name"":""sommerferien"",""slug"":""sommerferien-2017-SL""},{""start"":""2017-10-02T00:00"",""end"":""2017-10-15T00:00"",""year"":2017,""stateCode"":""SL"",""name"":""herbstferien"",""slug"":""herbstferien-2017-SL""},{""start"":""2017-12-21T00:00"",""end"":""2018-01-06T00:00"",""year"":2017,""stateCode"":""SL"",""name"":""weihnachtsferien"",""slug"":""weihnachtsferien-2017-SL""},{""start"":""2018-02-12T00:00"",""end"":""2018-02-18T00:00"",""year"":2018,""stateCode"":""SL"",""name"":""winterferien"",""slug"":""winterferien-2018-SL""},{""start"":""2018-06-25T00:00"",""end"":""2018-08-04T00:00"",""year"":2018,""stateCode"":""SL"",""name"":""sommerferien"",""slug"":""sommerferien-2018-SL""},{""start"":""2018-03-26T00:00"",""end"":""2018-04-07T00:00"",""year"":2018,""stateCode"":""SL"",""name"":""osterferien"",""slug"":""osterferien-2018-SL""},{""start"":""2019-02-25T00:00"",""end"":""2019-03-05T00:00"",""year"":2019,""stateCode"":""SL"",""name"":""winterferien"",""slug"":""winterferien-2019-SL""},{""start"":""2019-04-17T00:00"",""end"":""2019-04-27T00:00"",""year"":2019,""stateCode"":""SL"",""name"":""osterferien"",""slug"":""osterferien-2019-SL""},{""start"":""2019-07-01T00:00"",""end"":""2019-08-10T00:00"",""year"":2019,""stateCode"":""SL"",""name"":""sommerferien"",""slug"":""sommerferien-2019-SL""},{""start"":""2019-10-07T00:00"",""end"":""2019-10-19T00:00"",""year"":2019,""stateCode"":""SL"",""name"":""herbstferien"",""slug"":""herbstferien-2019-SL""},{""start"":""2019-12-23T00:00"",""end"":""2020-01-04T00:00"",""year"":2019,""stateCode"":""SL"",""name"":""weihnachtsferien"",""slug"":""weihnachtsferien-2019-SL""},
          {""start"":""2020-02-17T00:00"",""end"":""2020-02-25T00:00"",""year"":2020,""stateCode"":""SL"",""name"":""winterferien"",""slug"":""winterferien-2020-SL""},
          {""start"":""2020-04-14T00:00"",""end"":""2020-04-24T00:00"",""year"":2020,""stateCode"":""SL"",""name"":""osterferien"",""slug"":""osterferien-2020-SL""},
          {""start"":""2020-07-06T00:00"",""end"":""2020-08-14T00:00"",""year"":2020,""stateCode"":""SL"",""name"":""sommerferien"",""slug"":""sommerferien-2020-SL""},
          {""start"":""2020-10-12T00:00"",""end"":""2020-10-23T00:00"",""year"":2020,""stateCode"":""SL"",""name"":""herbstferien"",""slug"":""herbstferien-2020-SL""},
          {""start"":""2020-12-21T00:00"",""end"":""2020-12-31T00:00"",""year"":2020,""stateCode"":""SL"",""name"":""weihnachtsferien"",""slug"":""weihnachtsferien-2020-SL""},
          {""start"":""2021-02-15T00:00"",""end"":""2021-02-19T00:00"",""year"":2021,""stateCode"":""SL"",""name"":""winterferien"",""slug"":""winterferien-2021-SL""},       
          {""start"":""2021-03-29T00:00"",""end"":""2021-04-07T00:00"",""year"":2021,""stateCode"":""SL"",""name"":""osterferien"",""slug"":""osterferien-2021-SL""},
          {""start"":""2021-05-25T00:00"",""end"":""2021-05-28T00:00"",""year"":2021,""stateCode"":""SL"",""name"":""pfingstferien"",""slug"":""pfingstferien-2021-SL""},
          {""start"":""2021-07-19T00:00"",""end"":""2021-08-27T00:00"",""year"":2021,""stateCode"":""SL"",""name"":""sommerferien"",""slug"":""sommerferien-2021-SL""},
          {""start"":""2021-10-18T00:00"",""end"":""2021-10-29T00:00"",""year"":2021,""stateCode"":""SL"",""name"":""herbstferien"",""slug"":""herbstferien-2021-SL""},
          {""start"":""2021-12-23T00:00"",""end"":""2022-01-03T00:00"",""year"":2021,""stateCode"":""SL"",""name"":""weihnachtsferien"",""slug"":""weihnachtsferien-2021-SL""},
          {""start"":""2022-02-21T00:00"",""end"":""2022-03-01T00:00"",""year"":2022,""stateCode"":""SL"",""name"":""winterferien"",""slug"":""winterferien-2022-SL""},
          {""start"":""2022-04-14T00:00"",""end"":""2022-04-22T00:00"",""year"":2022,""stateCode"":""SL"",""name"":""osterferien"",""slug"":""osterferien-2022-SL""},
          {""start"":""2022-06-07T00:00"",""end"":""2022-06-10T00:00"",""year"":2022,""stateCode"":""SL"",""name"":""pfingstferien"",""slug"":""pfingstferien-2022-SL""},
          {""start"":""2022-07-25T00:00"",""end"":""2022-09-02T00:00"",""year"":2022,""stateCode"":""SL"",""name"":""sommerferien"",""slug"":""sommerferien-2022-SL""},
          {""start"":""2022-10-24T00:00"",""end"":""2022-11-04T00:00"",""year"":2022,""stateCode"":""SL"",""name"":""herbstferien"",""slug"":""herbstferien-2022-SL""},
          {""start"":""2022-12-22T00:00"",""end"":""2023-01-04T00:00"",""year"":2022,""stateCode"":""SL"",""name"":""weihnachtsferien"",""slug"":""weihnachtsferien-2022-SL""},
          {""start"":""2023-02-20"",""end"":""2023-02-24"",""year"":2023,""stateCode"":""SL"",""name"":""winterferien saarland 2023"",""slug"":""winterferien saarland 2023-2023-SL""},
          {""start"":""2023-04-03"",""end"":""2023-04-12"",""year"":2023,""stateCode"":""SL"",""name"":""osterferien saarland 2023"",""slug"":""osterferien saarland 2023-2023-SL""},
          {""start"":""2023-05-30"",""end"":""2023-06-02"",""year"":2023,""stateCode"":""SL"",""name"":""pfingstferien saarland 2023"",""slug"":""pfingstferien saarland 2023-2023-SL""},
          {""start"":""2023-07-24"",""end"":""2023-09-01"",""year"":2023,""stateCode"":""SL"",""name"":""sommerferien saarland 2023"",""slug"":""sommerferien saarland 2023-2023-SL""},
          {""start"":""2023-10-23"",""end"":""2023-11-03"",""year"":2023,""stateCode"":""SL"",""name"":""herbstferien saarland 2023"",""slug"":""herbstferien saarland 2023-2023-SL""},
          {""start"":""2023-12-21"",""end"":""2024-01-02"",""year"":2023,""stateCode"":""SL"",""name"":""weihnachtsferien saarland 2023"",""slug"":""weihnachtsferien saarland 2023-2023-SL""},
          {""start"":""2024-02-12"",""end"":""2024-02-16"",""year"":2024,""stateCode"":""SL"",""name"":""winterferien saarland 2024"",""slug"":""winterferien saarland 2024-2024-SL""},
          {""start"":""2024-03-25"",""end"":""2024-04-05"",""year"":2024,""stateCode"":""SL"",""name"":""osterferien saarland 2024"",""slug"":""osterferien saarland 2024-2024-SL""},
          {""start"":""2024-05-21"",""end"":""2024-05-24"",""year"":2024,""stateCode"":""SL"",""name"":""pfingstferien saarland 2024"",""slug"":""pfingstferien saarland 2024-2024-SL""},
          {""start"":""2024-07-15"",""end"":""2024-08-23"",""year"":2024,""stateCode"":""SL"",""name"":""sommerferien saarland 2024"",""slug"":""sommerferien saarland 2024-2024-SL""},
          {""start"":""2024-10-14"",""end"":""2024-10-25"",""year"":2024,""stateCode"":""SL"",""name"":""herbstferien saarland 2024"",""slug"":""herbstferien saarland 2024-2024-SL""},
          {""start"":""2024-12-23"",""end"":""2025-01-03"",""year"":2024,""stateCode"":""SL"",""name"":""weihnachtsferien saarland 2024"",""slug"":""weihnachtsferien saarland 2024-2024-SL""},
          {""start"":""2025-02-24"",""end"":""2025-03-04"",""year"":2025,""stateCode"":""SL"",""name"":""winterferien saarland 2025"",""slug"":""winterferien saarland 2025-2025-SL""},
          {""start"":""2025-04-14"",""end"":""2025-04-25"",""year"":2025,""stateCode"":""SL"",""name"":""osterferien saarland 2025"",""slug"":""osterferien saarland 2025-2025-SL""},
          {""start"":""2025-07-07"",""end"":""2025-08-14"",""year"":2025,""stateCode"":""SL"",""name"":""sommerferien saarland 2025"",""slug"":""sommerferien saarland 2025-2025-SL""},
          {""start"":""2025-10-13"",""end"":""2025-10-24"",""year"":2025,""stateCode"":""SL"",""name"":""herbstferien saarland 2025"",""slug"":""herbstferien saarland 2025-2025-SL""},
          {""start"":""2025-12-22"",""end"":""2026-01-02"",""year"":2025,""stateCode"":""SL"",""name"":""weihnachtsferien saarland 2025"",""slug"":""weihnachtsferien saarland 2025-2025-SL""},
          {""start"":""2026-02-16"",""end"":""2026-02-20"",""year"":2026,""stateCode"":""SL"",""name"":""winterferien saarland 2026"",""slug"":""winterferien saarland 2026-2026-SL""},
          {""start"":""2026-04-07"",""end"":""2026-04-17"",""year"":2026,""stateCode"":""SL"",""name"":""osterferien saarland 2026"",""slug"":""osterferien saarland 2026-2026-SL""},
          {""start"":""2026-06-29"",""end"":""2026-08-07"",""year"":2026,""stateCode"":""SL"",""name"":""sommerferien saarland 2026"",""slug"":""sommerferien saarland 2026-2026-SL""},
          {""start"":""2026-10-05"",""end"":""2026-10-16"",""year"":2026,""stateCode"":""SL"",""name"":""herbstferien saarland 2026"",""slug"":""herbstferien saarland 2026-2026-SL""},
          {""start"":""2026-12-21"",""end"":""2026-12-31"",""year"":2026,""stateCode"":""SL"",""name"":""weihnachtsferien saarland 2026"",""slug"":""weihnachtsferien saarland 2026-2026-SL""}
          ]";


        /// <summary>
        /// Target type for each JSON object; the data's year and slug fields have no property here,
        /// so Json.NET skips them on deserialization.
        /// </summary>
        public class Ferientermin
        {
            [JsonProperty("start")]
            public DateTime Start { get; set; }

            [JsonProperty("end")]
            public DateTime End { get; set; }

            [JsonProperty("stateCode")]
            public string StateCode { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }
        }

        /// <summary>
        /// Cut-off day per school year, keyed by the year number. GetStatistikzeitraum uses each
        /// value as the end of that year's period and as the start of the next year's period.
        /// </summary>
        private readonly Dictionary<int, DateTime> statistikStichtageSaar = new Dictionary<int, DateTime>();
        /// <summary>
        /// Shared by all instances and set once by the static constructor; IsFerientag scans all of
        /// it on each call.
        /// </summary>
        private static readonly IEnumerable<Ferientermin> ferientermine;

        /// <summary>
        /// Runs once before the type is first used; if the JSON fails to parse, the exception
        /// surfaces as a TypeInitializationException on every later use of the type.
        /// </summary>
        static BundeslandInfo()
        {
            ferientermine = JsonConvert.DeserializeObject<IEnumerable<Ferientermin>>(ferien);
        }

        /// <summary>
        /// The cut-off table is filled the same way whatever bundesland is passed and holds the
        /// years 2007 to 2025.
        /// </summary>
        public BundeslandInfo(Bundesland bundesland)
        {
            this.bundesland = bundesland;
            statistikStichtageSaar.Add(2007, new DateTime(2007, 08, 27));
            statistikStichtageSaar.Add(2008, new DateTime(2008, 08, 27));
            statistikStichtageSaar.Add(2009, new DateTime(2009, 09, 04));
            statistikStichtageSaar.Add(2010, new DateTime(2010, 09, 01));
            statistikStichtageSaar.Add(2011, new DateTime(2011, 08, 24));
            statistikStichtageSaar.Add(2012, new DateTime(2012, 08, 29));
            statistikStichtageSaar.Add(2013, new DateTime(2013, 09, 04));
            statistikStichtageSaar.Add(2014, new DateTime(2014, 09, 08));
            statistikStichtageSaar.Add(2015, new DateTime(2015, 09, 23));
            statistikStichtageSaar.Add(2016, new DateTime(2016, 09, 14));
            statistikStichtageSaar.Add(2017, new DateTime(2017, 08, 30));
            statistikStichtageSaar.Add(2018, new DateTime(2018, 08, 22));
            statistikStichtageSaar.Add(2019, new DateTime(2019, 08, 28));
            statistikStichtageSaar.Add(2020, new DateTime(2020, 09, 02));
            statistikStichtageSaar.Add(2021, new DateTime(2021, 09, 15));
            statistikStichtageSaar.Add(2022, new DateTime(2022, 09, 21));
            statistikStichtageSaar.Add(2023, new DateTime(2023, 09, 20));
            statistikStichtageSaar.Add(2024, new DateTime(2024, 09, 11));
            statistikStichtageSaar.Add(2025, new DateTime(2025, 09, 03));

        }


        /// <summary>
        /// A day counts as Ferien if it lies within any period, both ends inclusive, whatever
        /// StateCode the entry carries. The comparison uses the full DateTime, so on an End day
        /// only midnight matches: 14:00 on that day is after End and gives false.
        /// </summary>
        public bool IsFerientag(DateTime date)
        {
            return ferientermine.Any(ft => ft.Start <= date && date <= ft.End);
        }

        /// <summary>
        /// Delegates to FeiertagLogic for the date's year and passes
        /// FeiertageInBundesland.Saarland, whatever bundesland this instance holds.
        /// </summary>
        public bool IsFeiertag(DateTime date)
        {
            return FeiertagLogic.GetInstance(date.Year).IsFeiertag(date, FeiertageInBundesland.Saarland);
        }

        /// <summary>
        /// True on Saturdays, Sundays and the days IsFeiertag reports. Ferien are not counted, so a
        /// weekday inside a school-holiday period returns false unless it is also a Feiertag.
        /// </summary>
        public bool IsSowiesoNichtAnwesend(DateTime date)
        {
            return date.DayOfWeek == DayOfWeek.Saturday
                   || date.DayOfWeek == DayOfWeek.Sunday
                   || this.IsFeiertag(date);                   
        }

        /// <summary>
        /// Returns the span from the previous school year's cut-off day to this year's, for
        /// Saarland only. Example: schuljahr 2020 runs from the 2019 entry to the 2020 entry, while
        /// schuljahr 2030 has no entry and takes the fallback below.
        /// </summary>
        public Zeitraum GetStatistikzeitraum(int schuljahr)
        {
            if (this.bundesland == Bundesland.Saarland)
            {
                if (!this.statistikStichtageSaar.ContainsKey(schuljahr))
                {
                    // Fallback for years without a cut-off entry: 1 September of the previous year
                    // to 1 September of schuljahr.
                    return new Zeitraum(new DateTime(schuljahr - 1, 9, 01), new DateTime(schuljahr, 9, 01));
                }
                // Reads both schuljahr and schuljahr - 1, so both must be keys; with the
                // constructor's entries this holds for schuljahr 2008 to 2025.
                return new Zeitraum(this.statistikStichtageSaar[schuljahr - 1], this.statistikStichtageSaar[schuljahr]);
            }
            else
            {
                // Only Saarland has cut-off data, so every other Bundesland ends here.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Takes the End of GetStatistikzeitraum, so it follows the same table lookup or 1
        /// September fallback and throws in the same cases.
        /// </summary>
        public DateTime GetStatistikStichtag(int schuljahr)
        {
            return this.GetStatistikzeitraum(schuljahr).End;
        }

        /// <summary>
        /// Uses the adjusted bounds, so the period runs from the first to the last school day that
        /// is neither a weekend day nor a Feiertag.
        /// </summary>
        public Zeitraum GetSchuljahrzeitraum(int schuljahr)
        {
            return new Zeitraum(this.GetStartSchuljahr(schuljahr), this.GetEndSchuljahr(schuljahr));
        }


        /// <summary>
        /// Steps forward from the raw start until the day is neither a Saturday, a Sunday nor a
        /// Feiertag. Example: schuljahr 2009 has a raw start on Sunday 23 August, so the result is
        /// Monday 24 August unless IsFeiertag reports that day.
        /// </summary>
        public DateTime GetStartSchuljahr(int schuljahr)
        {
            var date = this.GetStartSchuljahrRaw(schuljahr);

            while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday || this.IsFeiertag(date))
            {
                date = date.AddDays(1);
            }

            return date;
        }

        /// <summary>
        /// Mirrors GetStartSchuljahr but steps backward from the raw end. Example: schuljahr 2009
        /// ends raw on Sunday 4 July 2010, so the result moves back to Friday 2 July unless that
        /// day is a Feiertag.
        /// </summary>
        public DateTime GetEndSchuljahr(int schuljahr)
        {
            var date = this.GetEndSchuljahrRaw(schuljahr);

            while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday || this.IsFeiertag(date))
            {
                date = date.AddDays(-1);
            }

            return date;
        }

        /// <summary>
        /// Compares against the raw start, not the weekend-adjusted one. Because the test is &gt;=,
        /// midnight of the start day still belongs to the previous school year. Example: with a raw
        /// start of 17 August 2020, midnight that day gives 2019 and 10:00 gives 2020.
        /// </summary>
        public int GetSchuljahrByDate(DateTime date)
        {
            if (this.GetStartSchuljahrRaw(date.Year) >= date)
            {
                return date.Year - 1;
            }
            return date.Year;
        }


        /// <summary>
        /// Lookup table of first school days for Saarland. Years before 2007 or after 2026 fall
        /// back to 1 August of that year. The branches cover every int, so the trailing throw is
        /// reached only for other Bundesland values.
        /// </summary>
        private DateTime GetStartSchuljahrRaw(int schuljahr)
        {

            if (this.bundesland == Bundesland.Saarland)
            {
                if (schuljahr < 2007)
                {
                    return new DateTime(
                        schuljahr,
                        08,
                        01);
                }
                else if (schuljahr == 2007)
                {
                    return new DateTime(2007, 08, 20);
                }
                else if (schuljahr == 2008)
                {
                    return new DateTime(2008, 08, 11);
                }
                else if (schuljahr == 2009)
                {
                    return new DateTime(2009, 08, 23);
                }
                else if (schuljahr == 2010)
                {
                    return new DateTime(2010, 08, 15);
                }
                else if (schuljahr == 2011)
                {
                    return new DateTime(2011, 08, 07);
                }
                else if (schuljahr == 2012)
                {
                    return new DateTime(2012, 08, 15);
                }
                else if (schuljahr == 2013)
                {
                    return new DateTime(2013, 08, 18);
                }
                else if (schuljahr == 2014)
                {
                    return new DateTime(2014, 09, 07);
                }
                else if (schuljahr == 2015)
                {
                    return new DateTime(2015, 09, 05);
                }
                else if (schuljahr == 2016)
                {
                    return new DateTime(2016, 08, 27);
                }
                else if (schuljahr == 2017)
                {
                    return new DateTime(2017, 08, 16);
                }
                else if (schuljahr == 2018)
                {
                    return new DateTime(2018, 08, 06);
                }
                else if (schuljahr == 2019)
                {
                    return new DateTime(2019, 08, 12);
                }
                else if (schuljahr == 2020)
                {
                    return new DateTime(2020, 08, 17);
                }
                else if (schuljahr == 2021)
                {
                    return new DateTime(2021, 08, 30);
                }
                else if (schuljahr == 2022)
                {
                    return new DateTime(2022, 09, 5);
                }
                else if (schuljahr == 2023)
                {
                    return new DateTime(2023, 09, 4);
                }
                else if (schuljahr == 2024)
                {
                    return new DateTime(2024, 08, 26);
                }
                else if (schuljahr == 2025)
                {
                    return new DateTime(2025, 08, 18);
                }
                else if (schuljahr == 2026)
                {
                    return new DateTime(2026, 08, 10);
                }
                else if (schuljahr > 2026)
                {
                    // Any later year gets 1 August, so GetSchuljahrByDate and the start methods
                    // keep working for dates beyond the table.
                    return new DateTime(
                        schuljahr,
                        08,
                        01);
                }
            }

            throw new NotImplementedException();
        }


        /// <summary>
        /// End counterpart, keyed by the school year in which the year starts, so the date falls in
        /// the following calendar year: schuljahr 2020 ends in July 2021. After 2026 the fallback
        /// is 1 July of the next year. Before 2007 it returns 1 August of the same year, which is
        /// the same day as the raw start.
        /// </summary>
        private DateTime GetEndSchuljahrRaw(int schuljahr)
        {
            if (this.bundesland == Bundesland.Saarland)
            {
                if (schuljahr < 2007)
                {
                    return new DateTime(
                        schuljahr,
                        08,
                        01);
                }
                else if (schuljahr == 2007)
                {
                    return new DateTime(2008, 06, 27);
                }
                else if (schuljahr == 2008)
                {
                    return new DateTime(2009, 07, 10);
                }
                else if (schuljahr == 2009)
                {
                    return new DateTime(2010, 07, 04);
                }
                else if (schuljahr == 2010)
                {
                    return new DateTime(2011, 06, 23);
                }
                else if (schuljahr == 2011)
                {
                    return new DateTime(2012, 07, 01);
                }
                else if (schuljahr == 2012)
                {
                    return new DateTime(2013, 07, 07);
                }
                else if (schuljahr == 2013)
                {
                    return new DateTime(2014, 07, 27);
                }
                else if (schuljahr == 2014)
                {
                    return new DateTime(2015, 07, 26);
                }
                else if (schuljahr == 2015)
                {
                    return new DateTime(2016, 07, 17);
                }
                else if (schuljahr == 2016)
                {
                    return new DateTime(2017, 07, 02);
                }
                else if (schuljahr == 2017)
                {
                    return new DateTime(2018, 06, 24);
                }
                else if (schuljahr == 2018)
                {
                    return new DateTime(2019, 06, 30);
                }
                else if (schuljahr == 2019)
                {
                    return new DateTime(2020, 07, 05);
                }
                else if (schuljahr == 2020)
                {
                    return new DateTime(2021, 07, 16);
                }
                else if (schuljahr == 2021)
                {
                    return new DateTime(2022, 07, 22);
                }
                else if (schuljahr == 2022)
                {
                    return new DateTime(2023, 07, 21);
                }
                else if (schuljahr == 2023)
                {
                    return new DateTime(2024, 07, 12);
                }
                else if (schuljahr == 2024)
                {
                    return new DateTime(2025, 07, 04);
                }
                else if (schuljahr == 2025)
                {
                    return new DateTime(2026, 06, 26);
                }
                else if (schuljahr == 2026)
                {
                    return new DateTime(2027, 06, 25);
                }
                else if (schuljahr > 2026)
                {
                    return new DateTime(
                        schuljahr + 1,
                        07,
                        01);
                }
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks against the raw bounds, both ends inclusive, without the weekend shift. The raw
        /// end is midnight, so a later time on that last day falls outside the year; for instances
        /// other than Saarland the lookups throw NotImplementedException.
        /// </summary>
        public bool IsDatumInSchuljahr(DateTime dateTime, int schuljahr)
        {
            if (dateTime >= GetStartSchuljahrRaw(schuljahr) && dateTime <= GetEndSchuljahrRaw(schuljahr))
                return true;
            return false;
        }
    }
}
