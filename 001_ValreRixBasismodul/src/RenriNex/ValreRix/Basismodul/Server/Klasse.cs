/*
 * Represents a school class for one school year and one Klassenstufe. It owns all student
 * movements through a one-to-many relation and derives two sorted views from them: current
 * students and departed students. The constructor wires both views and the gender counts to that
 * collection, and it sets up a cached sequence number that ranks this class among classes of the
 * same year and level. Bezeichnung combines level, parallel letter and, for other years, the year
 * range; ToString, CompareTo and the sheet name build on it. Two finders locate the next higher or
 * lower class of the year through a transaction.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{

    /// <summary>
    /// Klasse
    /// </summary>
    [Serializable]
    [TableName("Klasse")]
    public class Klasse : BasisItem, IComparable<Klasse>, IComparable, IStandardConstructable
    {


        #region Constructors

        /// <summary>
        /// Field initializers run before this body, so schülerBewegungenAlle already exists when
        /// the views are built from it.
        /// </summary>
        public Klasse()
        {
            //	mit den Filtern auf der Quelle...
            this.schülerBewegungenAktuell = this.schülerBewegungenAlle.ToView(bewegungen => bewegungen
                .Where(bew => !bew.Schüler.IsAbgang)
                .OrderBy(bew => bew.Schüler.Name)
                .ThenBy(bew => bew.Schüler.Vorname)
            );

            this.schülerBewegungenAbgegangen = this.schülerBewegungenAlle.ToView(bewegungen => bewegungen
                .Where(bew => bew.Schüler.IsAbgang)
                .OrderBy(bew => bew.Schüler.Name)
                .ThenBy(bew => bew.Schüler.Vorname)
            );

            // The cache factory opens its own transaction, loads every Klasse and ranks this one
            // with CalculateLfdNr; when the factory runs is up to Cache.
            this.lfdNr = new Cache<int>(() =>
            {
                //	auf DB verlassen, dass die InMemory-Technik greift...
                using (var tx = Context.BeginTransaction())
                {
                    return this.CalculateLfdNr(tx.Query<Klasse>().ToList());
                }
            });

            //	hat keinen Einfluss auf die Berechnung des Cache.
            this.schülerBewegungenAlle.CollectionChanged += schülerBewegungen_CollectionChanged;
        }



        /// <summary>
        /// Init replaces a null IsNichtFürStatistik with false and leaves an explicit value
        /// untouched.
        /// </summary>
        [UsedImplicitly]
        protected override void Init()
        {
            #region Standardwerte vergeben

            if (!this.IsNichtFürStatistik.HasValue) this.IsNichtFürStatistik = false;

            #endregion
        }


        /// <summary>
        /// Every change to the full collection is forwarded to both derived views, and then both
        /// count events are raised so that displays of the gender counts refresh.
        /// </summary>
        private void schülerBewegungen_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            this.schülerBewegungenAktuell.Notify(e);
            this.schülerBewegungenAbgegangen.Notify(e);

            this.SchülerBewegungenAktuellCountFemaleChanged.InvokeSafe(this);
            this.SchülerBewegungenAktuellCountMaleChanged.InvokeSafe(this);
        }

        #endregion

        #region Normale Properties

        #region Klasseneinteilung

        [PropertyMember]
        public virtual Klasseneinteilung Einteilung
        {
            // Einteilung is resolved through Context on every read; schuljahr.Value throws
            // InvalidOperationException while Schuljahr is null.
            get { return Context.GetKlasseneinteilung(this.stufe, this.schuljahr.Value); }
        }

        #endregion

        #region SchülerBewegungenAlle

        /// <summary>
        /// Readonly with no setter, because both views and the change handler are bound to this one
        /// instance.
        /// </summary>
        private readonly ItemCollection<SchülerBewegung> schülerBewegungenAlle = new ItemCollection<SchülerBewegung>();

        [OneToManyMember("FK_SchuelerBewegung_Klasse")]
        public virtual ItemCollection<SchülerBewegung> SchülerBewegungenAlle
        {
            get { return schülerBewegungenAlle; }
        }

        #endregion

        #region SchülerBewegungenAktuell

        private readonly IObservableView<SchülerBewegung> schülerBewegungenAktuell;

        [PropertyMember]
        public virtual IObservableView<SchülerBewegung> SchülerBewegungenAktuell
        {
            get { return schülerBewegungenAktuell; }
        }

        #endregion

        #region SchülerBewegungenAbgegangen

        private readonly IObservableView<SchülerBewegung> schülerBewegungenAbgegangen;

        [PropertyMember]
        public virtual IObservableView<SchülerBewegung> SchülerBewegungenAbgegangen
        {
            get { return schülerBewegungenAbgegangen; }
        }

        #endregion

        #region Schuljahr

        /// <summary>
        /// Nullable; Bezeichnung, Einteilung and CalculateLfdNr all read this value.
        /// </summary>
        private int? schuljahr;

        /// <summary>
        /// Schuljahr, in dem sich die Schüler in dieser Klasse befinden.
        /// </summary>
        [ColumnMember]
        public virtual int? Schuljahr
        {
            get { return schuljahr; }
            set { Set(() => Schuljahr, ref schuljahr, value); }
        }

        public virtual event EventHandler SchuljahrChanged
        {
            add { Events.AddHandler(() => Schuljahr, value); }
            remove { Events.RemoveHandler(() => Schuljahr, value); }
        }

        #endregion

        #region Stufe


        private Klassenstufe stufe;

        [ConvertedColumnMember(typeof(KlassenstufeConverter))]
        public virtual Klassenstufe Stufe
        {
            get { return stufe; }
            set { Set(() => Stufe, ref stufe, value); }
        }

        public virtual event EventHandler StufeChanged
        {
            add { Events.AddHandler(() => Stufe, value); }
            remove { Events.RemoveHandler(() => Stufe, value); }
        }


        #endregion


        #region Parallelkennung

        /// <summary>
        /// The setter stores the value as given, so keeping it uppercase is up to the caller.
        /// </summary>
        private string parallelkennung;

        /// <summary>
        /// Parallelkennung, IMMER UPPERCASE, sonst 1:n-Relationen bei der Synchro...
        /// </summary>
        [ColumnMember(30)]
        public virtual string Parallelkennung
        {
            get { return parallelkennung; }
            set { Set(() => Parallelkennung, ref parallelkennung, value); }
        }

        public virtual event EventHandler ParallelkennungChanged
        {
            add { Events.AddHandler(() => Parallelkennung, value); }
            remove { Events.RemoveHandler(() => Parallelkennung, value); }
        }

        #endregion



        #region Bezeichnung

        /// <summary>
        /// Liefert die Bezeichnung der Klasse, die aus Stufe und Parallelkennung zusammengesetzt wird.
        /// </summary>
        /// <value>The bezeichnung.</value>
        [PropertyMember]
        [Remote(Fetch = true)]
        public virtual string Bezeichnung
        {
            // The result is stufe, then parallelkennung, plus " (year/year+1)" when schuljahr
            // differs from the current year; for example, Parallelkennung "B" and Schuljahr 2020
            // in another year give the stufe text followed by "B (2020/2021)". A null schuljahr
            // that differs from the current year yields " (/)".
            get { return $"{this.stufe}{this.parallelkennung}{(this.schuljahr == Mandant.LaufendesSchuljahr ? string.Empty : $" ({this.schuljahr}/{this.schuljahr + 1})")}"; }
        }

        #endregion

        #region Klassenlehrer



        private Lehrer klassenlehrer;

        [ManyToOneMember("FK_Klasse_Klassenlehrer"), Remote]
        public virtual Lehrer Klassenlehrer
        {
            get { return klassenlehrer; }
            set { Set(() => Klassenlehrer, ref klassenlehrer, value); }
        }

        public virtual event EventHandler KlassenlehrerChanged
        {
            add { Events.AddHandler(() => Klassenlehrer, value); }
            remove { Events.RemoveHandler(() => Klassenlehrer, value); }
        }

        /// <summary>
        /// The candidate list comes straight from Context and is not filtered by this class.
        /// </summary>
        public virtual IEnumerable<Lehrer> KlassenlehrerCandidates
        {
            get { return Context.LehrerCandidates; }
        }

        /// <summary>
        /// A new Lehrer movement is created through Context, and only its Lehrer is returned, typed
        /// as object.
        /// </summary>
        public virtual object CreateKlassenlehrer()
        {
            return Context.CreateNewLehrerBewegung().Lehrer;
        }
        #endregion

        #region laufende Nummer
        /// <summary>
        /// Verwaltung des <see cref="LfdNr"/>-Werts im Cache.
        /// </summary>
        private readonly Cache<int> lfdNr;

        /// <summary>
        /// Provides direct access to the cache data
        /// </summary>
        [PropertyMember]
        public virtual int LfdNr
        {
            // Reading goes through the cache factory when needed; writing stores the value in the
            // cache directly and bypasses the calculation.
            get { return this.lfdNr.Value; }
            set { this.lfdNr.Value = value; }
        }

        /// <summary>
        /// Berechnet die laufende Nummer, falls erforderlich
        /// </summary>
        /// <param name="klassen">passende Klassen oder die gesamte Datenbankbelegung</param>
        /// <returns>Index des Items in der Liste</returns>
        public virtual int CalculateLfdNr(IEnumerable<Klasse> klassen)
        {
            // Only classes with the same Schuljahr and Stufe are kept, sorted by Bezeichnung, and
            // this class's position is returned. For example, with 5a, 5b and 5c, 5b gets 1. The
            // result is -1 if this instance is not in the input.
            var list = new List<Klasse>();

            foreach (var klasse1 in klassen)
            {
                if (klasse1.Schuljahr == this.Schuljahr && klasse1.Stufe == this.Stufe)
                {
                    list.Add(klasse1);
                }
            }

            list.Sort((k1, k2) => k1.Bezeichnung.CompareTo(k2.Bezeichnung));

            return list.IndexOf(this);
        }

        #endregion

        #region StalaSheetName

        [PropertyMember]
        public virtual string StalaSheetName
        {
            get
            {
                // 97 is the character code of 'a', so LfdNr 0 gives 'a' and 2 gives 'c'; an LfdNr
                // of -1 gives the character before 'a'.
                return $"KL{this.Stufe}{(char)(97 + this.LfdNr)}";
            }
        }

        #endregion

        #region SchülerBewegungenAktuell counts

        [PropertyMember]
        public virtual int SchülerBewegungenAktuellCountMale
        {
            get
            {
                // The count is computed on each read over the current view; Gender.m counts male
                // students.
                return this.SchülerBewegungenAktuell.Count(bew => bew.Schüler.Geschlecht == Gender.m);
            }
        }

        /// <summary>
        /// This event and its female counterpart are raised only from the collection-change
        /// handler, not when a student's Geschlecht changes.
        /// </summary>
        public virtual event EventHandler SchülerBewegungenAktuellCountMaleChanged;

        [PropertyMember]
        public virtual int SchülerBewegungenAktuellCountFemale
        {
            get
            {
                // Gender.w counts female students; students with any other Geschlecht value appear
                // in neither count.
                return this.SchülerBewegungenAktuell.Count(bew => bew.Schüler.Geschlecht == Gender.w);
            }
        }

        public virtual event EventHandler SchülerBewegungenAktuellCountFemaleChanged;

        #endregion

        #endregion

        #region Serverseitig berechnete Properties

        public override string ToString()
        {
            // ToString returns Bezeichnung, so it includes the year suffix for classes outside the
            // current year.
            return this.Bezeichnung;
        }


        #endregion

        #region Normale Properties

        #region IsNichtFürStatistik

        private bool? isNichtFürStatistik;

        /// <summary>
        /// The database column name replaces the umlaut.
        /// </summary>
        [ColumnMember(ColumnName = "IsNichtFuerStatistik")]
        public virtual bool? IsNichtFürStatistik
        {
            get { return isNichtFürStatistik; }
            set { Set(() => IsNichtFürStatistik, ref isNichtFürStatistik, value); }
        }

        public virtual event EventHandler IsNichtFürStatistikChanged
        {
            add { Events.AddHandler(() => IsNichtFürStatistik, value); }
            remove { Events.RemoveHandler(() => IsNichtFürStatistik, value); }
        }

        #endregion

        #region KlasseDisplayLabel

        [PropertyMember(IsVisible = false)]
        [Remote]
        public virtual string KlasseDisplayLabel
        {
            get
            {
                // The label is "Klasse " followed by the full Bezeichnung, year suffix included.
                return $"Klasse {this.Bezeichnung}";
            }
        }
        #endregion

        #endregion

        #region FindNächstHöhereKlasse

        /// <summary>
        /// First looks for a class of the year at the next Stufe with the same Parallelkennung; if
        /// none is found, it takes the first class at the next Stufe in query order. It returns
        /// null if neither exists, and the second pass runs the query again.
        /// </summary>
        public virtual Klasse FindNächstHöhereKlasse(ItemContextTransaction<BasisItemContext> tx)
        {
            //	erste Priorität hat eine passende höhere Klasse erst.
            Klasse result = tx.QueryKlassenDesSchuljahres().ToList().FirstOrDefault(klasse => klasse.Stufe == this.Stufe + 1
                && klasse.Parallelkennung == this.Parallelkennung);

            if (result != null)
            {
                return result;
            }

            return tx.QueryKlassenDesSchuljahres().ToList().FirstOrDefault(klasse => klasse.Stufe == this.Stufe + 1);
        }

        #endregion

        #region FindNächstNiedrigereKlasse

        /// <summary>
        /// Bewerber returns null before any query is run; otherwise this mirrors
        /// FindNächstHöhereKlasse using the previous Stufe.
        /// </summary>
        public virtual Klasse FindNächstNiedrigereKlasse(ItemContextTransaction<BasisItemContext> tx)
        {
            //	Wiederholer
            if (this.Stufe == Klassenstufe.Bewerber)
            {
                return null;
            }

            //	erste Priorität hat eine passende niedrigere Klasse.
            Klasse result = tx.QueryKlassenDesSchuljahres().ToList().FirstOrDefault(klasse => klasse.Stufe == this.Stufe - 1
                && klasse.Parallelkennung == this.Parallelkennung);

            if (result != null)
            {
                return result;
            }

            return tx.QueryKlassenDesSchuljahres().ToList().FirstOrDefault(klasse => klasse.Stufe == this.Stufe - 1);
        }

        #endregion

        #region IComparable

        public virtual int CompareTo(Klasse other)
        {
            // A null other gives 1, placing this class after null (the opposite of Institution);
            // otherwise classes are ordered by Bezeichnung.
            return other != null ? this.Bezeichnung.CompareTo(other.Bezeichnung) : 1;
        }

        public virtual int CompareTo(object obj)
        {
            // Any argument that is not a Klasse, including null, gives 1.
            if (obj is Klasse)
            {
                return this.CompareTo(obj as Klasse);
            }

            return 1;
        }

        #endregion
    }
}
