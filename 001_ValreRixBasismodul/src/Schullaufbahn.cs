/*
 * Stores one school-career entry for a pupil: the school year, grade level, parallel class
 * identifier and year of attendance, plus a link to the pupil. SchuljahrPlus1, Klassenbezeichnung
 * and SchuljahrVoll are computed from the stored values, and ToString joins them into one line.
 * Init connects the stored year's change event to the derived year's event, so listeners of the
 * computed value are notified too.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Laufbahnbogen
    /// </summary>
    [TableName("Schullaufbahn")]
    public class Schullaufbahn : BasisItem, IStandardConstructable
    {
        #region Constructors

        protected Schullaufbahn()
        {
        }

        /// <summary>
        /// Needed because SchuljahrPlus1 has no backing field or setter; without this forwarding,
        /// its listeners would never learn that Schuljahr changed.
        /// </summary>
        protected override void Init()
        {
            SchuljahrChanged += (s, e) =>
                {
                    // The event field is null while nobody has subscribed, so it is checked before
                    // raising.
                    if (SchuljahrPlus1Changed != null)
                        SchuljahrPlus1Changed(this, EventArgs.Empty);
                };
        }
        
        #endregion

        /// <summary>
        /// Schuljahr der Schullaufbahn
        /// </summary>
        int? schuljahr;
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

        /// <summary>
        /// SchuljahrPlus1 so wie dann auch die Update-Events
        /// </summary>
        [PropertyMember]
        public virtual int? SchuljahrPlus1
        {
            get
            {
                // Uses lifted nullable arithmetic: Schuljahr 10 yields 11, and a null Schuljahr
                // yields null.
                return Schuljahr == null ? null : Schuljahr + 1;
            }
        }

        /// <summary>
        /// A plain field-like event, unlike the others, raised only by the handler that Init sets
        /// up.
        /// </summary>
        public virtual event EventHandler SchuljahrPlus1Changed;

        /// <summary>
        /// Der Schüler, auf den dieser Laufbahneintrag lautet
        /// </summary>
        Schüler schüler;
        /// <summary>
        /// Many-to-one link to the pupil, stored in the Schueler column under the given foreign key
        /// name.
        /// </summary>
        [ManyToOneMember("FK_Schullaufbahn_Schüler", ColumnName="Schueler")]
        public virtual Schüler Schüler
        {
            get { return schüler; }
            set { Set(() => Schüler, ref schüler, value); }
        }
        public virtual event EventHandler SchülerChanged
        {
            add { Events.AddHandler(() => Schüler, value); }
            remove { Events.RemoveHandler(() => Schüler, value); }
        }

        /// <summary>
        /// Klassenstufe
        /// </summary>
        Klassenstufe klassenstufe;
        /// <summary>
        /// Persisted through KlassenstufeConverter rather than mapped directly.
        /// </summary>
        [ConvertedColumnMember(typeof(KlassenstufeConverter))]
        public virtual Klassenstufe Klassenstufe
        {
            get { return klassenstufe; }
            set { Set(() => Klassenstufe, ref klassenstufe, value); }
        }
        public virtual event EventHandler KlassenstufeChanged
        {
            add { Events.AddHandler(() => Klassenstufe, value); }
            remove { Events.RemoveHandler(() => Klassenstufe, value); }
        }

        /// <summary>
        /// Parallelklassenkennung
        /// </summary>
        string parallelkennung;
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

        /// <summary>
        /// Schulbesuchsjahr
        /// </summary>
        int? schulbesuchsjahr;
        [ColumnMember]
        public virtual int? Schulbesuchsjahr
        {
            get { return schulbesuchsjahr; }
            set { Set(() => Schulbesuchsjahr, ref schulbesuchsjahr, value); }
        }
        public virtual event EventHandler SchulbesuchsjahrChanged
        {
            add { Events.AddHandler(() => Schulbesuchsjahr, value); }
            remove { Events.RemoveHandler(() => Schulbesuchsjahr, value); }
        }

        /// <summary>
        /// Klassenbezeichnung
        /// Komplett: Klassenstufe und Klassenkennung
        /// </summary>
        [PropertyMember]
        public virtual string Klassenbezeichnung
        {
            get
            {
                // Example: a Klassenstufe that prints as 7 with Parallelkennung b gives 7b; a null
                // Parallelkennung adds nothing.
                return string.Format("{0}{1}", Klassenstufe.ToString(), Parallelkennung);
            }
        }

        /// <summary>
        /// Schuljahr
        /// Komplett: Schuljahr und SchuljahrPlus1, ohne Klammern
        /// </summary>
        [PropertyMember]
        public virtual string SchuljahrVoll
        {
            get
            {
                // With Schuljahr 10 this gives 10/11; without a year the result is an empty
                // string, not a lone slash.
                if (Schuljahr.HasValue)
                    return string.Format("{0}/{1}", Schuljahr, SchuljahrPlus1);
                else
                    return String.Empty;
            }
        }

        public override string ToString()
        {
            // Example: 10/11: 7b (Schulbesuchsjahr 3); a null Schulbesuchsjahr leaves the number
            // blank.
            return string.Format("{0}: {1} (Schulbesuchsjahr {2})", SchuljahrVoll, Klassenbezeichnung, Schulbesuchsjahr);
        }
    }
}
