/*
 * Groups all classes and student movements of one Klassenstufe in one school year; it is not
 * persisted. The constructor loads the movements, fetching their class, student address and photo,
 * then loads the classes and overrides each class's SchülerBewegungenAlle with the loaded
 * movements that point to it, so classes and grouping share one set of movement objects. Two views
 * list movements without a class, one for current and one for departed students, and a context
 * event resets both. The total count adds the class-less current movements to each class's current
 * count, and instances sort by Klassenstufe.
 */
using System;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Klasseneinteilung, nicht persistiert
    /// </summary>
    public class Klasseneinteilung : IComparable<Klasseneinteilung>, IComparable
    {
        #region Member

        private readonly BasisItemContext context;
        private readonly Klassenstufe klassenstufe;
        private readonly KlassenstufePartition klassenstufePartition;
        private readonly IOverridableCollection<Klasse> klassen;
        private readonly IOverridableCollection<SchülerBewegung> schülerBewegungen;
        private readonly IObservableView<SchülerBewegung> klassenloseSchülerBewegungenAktuell;
        private readonly IObservableView<SchülerBewegung> klassenloseSchülerBewegungenAbgegangen;

        #endregion

        #region Konstruktoren

        public Klasseneinteilung(BasisItemContext context, Klassenstufe klassenstufe, int? schuljahrOptional = null)
        {
            this.context = context;
            this.klassenstufe = klassenstufe;
            // A missing year falls back to the school's current year; .Value throws if that is
            // also null.
            int schuljahr = schuljahrOptional ?? context.Schule.LaufendesSchuljahr.Value;
            this.klassenstufePartition = new KlassenstufePartition(klassenstufe, schuljahr, context.Schule);

            using (var tx = context.BeginTransaction())
            {

                // Movements must be loaded before the classes, because the class callback below
                // filters this.schülerBewegungen.
                this.schülerBewegungen = 
                        tx.Query<SchülerBewegung>()
                            .WhereSchuljahr(schuljahr, tx)
                            .WhereKlassenstufe(klassenstufe)
	                        .Fetch(bew => bew.Klasse)
	                        .Fetch(bew => bew.Schüler)
	                        .ThenFetch(s => s.Adresse)
	                        .Fetch(bew => bew.Schüler)
	                        .ThenFetch(s => s.FotoBitmap)
                        .ToLazy()
                        .ToOverridable();

                // Each class's SchülerBewegungenAlle is overridden with the loaded movements whose
                // Klasse is that class, so the class's own views and counts draw on the same
                // movement objects.
                this.klassen = tx.Query<Klasse>()
                            .WhereSchuljahr(schuljahr)
                            .WhereKlassenstufe(klassenstufe)
	                        .Fetch(k => k.Klassenlehrer)
	                        .ThenFetch(l => l.FotoBitmap)
                        .ToLazy(k => k.SchülerBewegungenAlle.Override(this.schülerBewegungen.Where(bew => bew.Klasse == k)))
                        .ToItemCollection(this.context);

            }


            // The class-less views keep movements with a null Klasse, split by WhereAktuell and
            // WhereAbgegangen, ordered by Name then Vorname.
            this.klassenloseSchülerBewegungenAktuell = this.schülerBewegungen.ToView(bews => bews.Where(bew => bew.Klasse == null).WhereAktuell()
                .OrderBy(bew => bew.Schüler.Name).ThenBy(bew => bew.Schüler.Vorname));
            this.klassenloseSchülerBewegungenAbgegangen = this.schülerBewegungen.ToView(bews => bews.Where(bew => bew.Klasse == null).WhereAbgegangen()
                .OrderBy(bew => bew.Schüler.Name).ThenBy(bew => bew.Schüler.Vorname));

            //	hinterm Facilitator werden die betroffenen Schüler einfach nachgeladen...
            this.context.SchülerKlasseOrKlassenstufeChanged += (sender, e) =>
            {
                // The event carries no details about which students changed, so both views receive
                // a Reset notification rather than a specific add or remove.
                this.klassenloseSchülerBewegungenAktuell.Notify(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                this.klassenloseSchülerBewegungenAbgegangen.Notify(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            };
        }

        #endregion

        #region Normale Properties

        /// <summary>
        /// Liefert die Klassenstufe
        /// </summary>
        /// <value>The klassenstufe.</value>
        [Remote]
        public Klassenstufe Klassenstufe
        {
            get { return this.klassenstufe; }
        }

        /// <summary>
        /// Liefert den Stufenhalbjahreszeitraum
        /// </summary>
        /// <value>The klassenstufe halbjahr.</value>
        [Remote]
        public KlassenstufePartition KlassenstufePartition
        {
            get { return this.klassenstufePartition; }
        }

        /// <summary>
        /// Liefert die Klassen
        /// </summary>
        /// <value>The klassen.</value>
        [Remote]
        public IOverridableCollection<Klasse> Klassen
        {
            get { return this.klassen; }
        }

        [Remote]
        public IOverridableCollection<SchülerBewegung> SchülerBewegungen
        {
            get { return this.schülerBewegungen; }
        }

        [Remote]
        public IObservableView<SchülerBewegung> KlassenloseSchülerBewegungenAktuell
        {
            get { return this.klassenloseSchülerBewegungenAktuell; }
        }

        [Remote]
        public IObservableView<SchülerBewegung> KlassenloseSchülerBewegungenAbgegangen
        {
            get { return this.klassenloseSchülerBewegungenAbgegangen; }
        }

        /// <summary>
        /// Liefert die Schüler der Klasseneinteilung
        /// </summary>
        /// <value>The anz schüler.</value>
        [Remote]
        public int SchülerBewegungenAktuellCount
        {
            get
            {
                // For example, 3 current movements without a class plus classes with 20 and 22
                // current movements give 45.
                int result = this.klassenloseSchülerBewegungenAktuell.Count;

                foreach (Klasse klasse in this.klassen)
                {
                    result += klasse.SchülerBewegungenAktuell.Count;
                }

                return result;
            }
        }

        public bool IsLaufendesSchuljahr
        {
            get
            {
                // The comparison uses nullable equality, so it is false when the school's current
                // year is null.
                return this.klassenstufePartition.Schuljahr == this.context.Schule.LaufendesSchuljahr;
            }
        }

        #endregion

        public void AddKlasse(Klasse klasse)
        {
            // The class is only added to the collection; its Stufe and Schuljahr are not checked
            // or set here.
            this.klassen.Add(klasse);
        }

        #region IComparable<Klasseneinteilung> Member

        public int CompareTo(Klasseneinteilung other)
        {
            // A null other gives -1; otherwise groupings are ordered by Klassenstufe alone.
            if (other == null) return -1;
            return this.klassenstufe.CompareTo(other.klassenstufe);
        }

        public int CompareTo(object obj)
        {
            // Any argument that is not a Klasseneinteilung, including null, gives -1.
            var other = obj as Klasseneinteilung;
            if (other != null) return this.CompareTo(other);
            return -1;
        }

        #endregion





    }
}
