/*
 * Builds a class statistics view. Student movements resolved from the container are grouped either
 * by grade level or by class into Row objects, plus one Summe row over all of them, and each row
 * counts students by gender, nationality and denomination. The constructor fills the header
 * strings and computes the rows once. Changing GroupBy recomputes them and raises change
 * notifications for Rows and Summe, and the two commands only delegate to the navigation service.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RenriNex.ValreRix.Basismodul
{
    public class KlassenstatistikViewModel : ViewViewModel
    {
        private readonly BasisItemContext context;
        private readonly IEnumerable<SchülerBewegung> bewegungen;

        /// <summary>
        /// Runs once before the type is first used, so GroupByType is registered with the remoting
        /// enum definitions before any instance exposes GroupBy.
        /// </summary>
        static KlassenstatistikViewModel()
        {
            Remoting.EnumDefinition.RegisterEnumType(typeof(GroupByType));
        }

        public KlassenstatistikViewModel(ViewModel owner, BasisItemContext context) : base(owner)
        {
            this.context = context;
            // Must be resolved before Update runs below, because Update groups this sequence, and
            // it is enumerated again on every regrouping.
            this.bewegungen = Resolve<IEnumerable<SchülerBewegung>>();
            this.Datum = DateTime.Now.ToShortDateString();
            // Schuljahr stays null when the school has no school year, and Schulleitung below
            // stays null when there is no principal.
            this.Schuljahr = context.Schule.Schuljahr?.ToString();
            this.Schule = context.Schule.Schulname;
            this.Schulleitung = ((Person)context.Schule.Rektor)?.Vollname;
            Update();
            CommandBrowseBack = new RelayCommand(p => Resolve<INavigationService>().BrowseBack());
            CommandOk = new RelayCommand(p => Resolve<INavigationService>().Shutdown());
        }

        [Remote(Fetch = true)]
        public System.Windows.Input.ICommand CommandBrowseBack { get; }

        [Remote(Fetch = true)]
        public System.Windows.Input.ICommand CommandOk { get; }

        /// <summary>
        /// Defaults to Klassenstufe, the first enum member, so the initial Update groups by grade
        /// level.
        /// </summary>
        private GroupByType groupBy;

        [Remote(Fetch = true)]
        public GroupByType GroupBy
        {
            get { return groupBy; }
            // Each assignment regroups, even when the value is unchanged.
            set
            {
                groupBy = value;
                Update();
            }
        }

        /// <summary>
        /// Unlike GroupBy, setting this flag triggers no recomputation, and the rows always carry
        /// the nationality and religion counts.
        /// </summary>
        [Remote(Fetch = true)]
        public bool ShowStaat { get; set; }

        [Remote(Fetch = true)]
        public bool ShowReligion { get; set; }

        [Remote(Fetch = true)]
        public string Datum { get; set; }

        [Remote(Fetch = true)]
        public string Schuljahr { get; set; }

        [Remote(Fetch = true)]
        public string Schule { get; set; }

        [Remote(Fetch = true)]
        public string Schulleitung { get; set; }

        [Remote(Fetch = true)]
        public Row[] Rows { get; set; }

        [Remote(Fetch = true)]
        public Row Summe { get; set; }

        public enum GroupByType
        {
            Klassenstufe,
            Klasse
        }

        /// <summary>
        /// Wraps one group of movements, and every count is recomputed from the array on each
        /// property read rather than cached.
        /// </summary>
        public class Row
        {
            private readonly SchülerBewegung[] bewegungen;
            private readonly SchülerBewegung first;
            private readonly bool singleKlasse;
            private readonly bool singleStufe;

            public Row(SchülerBewegung[] bewegungen)
            {
                this.bewegungen = bewegungen;
                this.first = bewegungen.FirstOrDefault();
                // An empty array leaves first null and both flags false, so the class and grade
                // properties return null instead of dereferencing first.
                this.singleKlasse = first != null && bewegungen.All(bew => bew.Klasse == first.Klasse);
                this.singleStufe = first != null && bewegungen.All(bew => bew.Klassenstufe == first.Klassenstufe);
            }

            [Remote(Fetch = true)]
            public string Klassenstufe
            {
                get
                {
                    if (!singleStufe) return null;
                    return first.Klassenstufe.ToString();
                }
            }

            [Remote(Fetch = true)]
            public int Klassenzahl => bewegungen.GroupBy(bew => bew.Klasse).Count();

            [Remote(Fetch = true)]
            public string Parallelkennung
            {
                get
                {
                    // In a row grouped by grade level, this is filled only when all its movements
                    // share one class.
                    if (!singleKlasse) return null;
                    return first.Klasse.Parallelkennung;
                }
            }

            [Remote(Fetch = true)]
            public string Klassenlehrer
            {
                get
                {
                    if (!singleKlasse) return null;
                    return first.Klasse.Klassenlehrer?.Vollname;
                }
            }

            // Gesamt
            [Remote(Fetch = true)]
            public int Gesamt => bewegungen.Count();

            [Remote(Fetch = true)]
            public int GesamtNull => bewegungen.Where(bew => !bew.Schüler.Geschlecht.HasValue).Count();

            [Remote(Fetch = true)]
            public int GesamtWeiblich => bewegungen.Where(bew => bew.Schüler.Geschlecht == Gender.Weiblich).Count();

            [Remote(Fetch = true)]
            public int GesamtMaennlich => bewegungen.Where(bew => bew.Schüler.Geschlecht == Gender.Männlich).Count();

            // Staat
            [Remote(Fetch = true)]
            public int StaatNull => bewegungen.Where(bew => bew.Schüler.Nationalität == null).Count();

            [Remote(Fetch = true)]
            public int StaatDeutsch => bewegungen.Where(bew => bew.Schüler.Nationalität?.Id == "000").Count();

            /// <summary>
            /// Together with StaatNull and StaatDeutsch this splits the row without overlap, so the
            /// three add up to Gesamt.
            /// </summary>
            [Remote(Fetch = true)]
            public int StaatAuslaender => bewegungen.Where(bew => bew.Schüler.Nationalität != null && bew.Schüler.Nationalität.Id != "000").Count();

            // Religion
            [Remote(Fetch = true)]
            public int ReligionNull => bewegungen.Where(bew => bew.Schüler.Konfession == null).Count();

            [Remote(Fetch = true)]
            public int ReligionRk => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "1").Count();

            [Remote(Fetch = true)]
            public int ReligionEv => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "2").Count();

            [Remote(Fetch = true)]
            public int ReligionIs => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "3").Count();

            [Remote(Fetch = true)]
            public int ReligionOhne => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "4").Count();

            [Remote(Fetch = true)]
            public int ReligionSikh => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "-5").Count();

            [Remote(Fetch = true)]
            public int ReligionBudd => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "-4").Count();

            [Remote(Fetch = true)]
            public int ReligionOrth => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "-3").Count();

            [Remote(Fetch = true)]
            public int ReligionAlev => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "-2").Count();

            [Remote(Fetch = true)]
            public int ReligionJued => bewegungen.Where(bew => bew.Schüler.Konfession?.Id == "-1").Count();

            /// <summary>
            /// Counts a known denomination whose id matches none of the nine ids checked above, so
            /// ReligionNull, the nine specific counts and this one add up to Gesamt.
            /// </summary>
            [Remote(Fetch = true)]
            public int ReligionSonst => bewegungen.Where(bew => bew.Schüler.Konfession != null && (new[] { "1", "2", "3", "4", "-5", "-4", "-3", "-2", "-1" }).All(id => bew.Schüler.Konfession.Id != id)).Count();
        }

        /// <summary>
        /// Rebuilds Rows and Summe from the full movement sequence and notifies listeners, and it
        /// is called from the constructor and the GroupBy setter.
        /// </summary>
        private void Update()
        {
            if (GroupBy == GroupByType.Klasse)
            {
                // Class rows are sorted by the class's Bezeichnung, and grade rows below are
                // sorted by the level's Wert.
                Rows = bewegungen.GroupBy(bew => bew.Klasse).OrderBy(klasse => klasse.Key.Bezeichnung).Select(klasse => new Row(klasse.ToArray())).ToArray();
            }
            else
            {
                Rows = bewegungen.GroupBy(bew => bew.Klassenstufe).OrderBy(ks => ks.Key.Wert).Select(ks => new Row(ks.ToArray())).ToArray();
            }

            // Summe covers all movements regardless of grouping, so its counts equal the sum of
            // the rows' counts.
            Summe = new Row(bewegungen.ToArray());

            // Raised explicitly because Rows and Summe are plain auto-properties that do not
            // notify on set.
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Rows)));
            RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Summe)));
        }
    }
}
