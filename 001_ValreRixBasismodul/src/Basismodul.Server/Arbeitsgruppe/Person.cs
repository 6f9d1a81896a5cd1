/*
 * Represents a person as a stored item. Each stored property goes through the base Set helper and
 * has a Changed event whose handlers live in Events under the same property expression. Read-only
 * properties derive display names, age, birth year, contact summaries, a default photo and
 * departure status from those stored values. Init links GeschlechtChanged and AbgangsdatumChanged
 * to FotoChanged and IsAbgangChanged, the events of the values that depend on them. Notes, address
 * and photo are separate composed objects created with the person, and the many-to-many journal
 * entries are filtered for attachments. Persons sort by Name then Vorname, are valid only with a
 * non-blank Name, and can copy core fields and the address from another person.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using RenriNex.Entities;
using RenriNex.Interop.Gender;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    [Serializable]
    [TableName("Person")]
    public class Person : BasisItem, IComparable<Person>, IComparable, IStandardConstructable, IValidatable
    {
        public Person()
        {
        }

        /// <summary>
        /// Forwards two source events to the events that depend on them. Foto falls back to a
        /// gender-based picture, so a change of Geschlecht raises FotoChanged. IsAbgang reads
        /// Abgangsdatum, so a change there raises IsAbgangChanged. Without this, listeners of the
        /// dependent events would miss changes to their values.
        /// </summary>
        protected override void Init()
        {
            GeschlechtChanged += (sender, e) =>
                                     {
                                         if (FotoChanged != null)
                                             FotoChanged(this, EventArgs.Empty);
                                     };

            AbgangsdatumChanged += (sender, e) => OnIsAbgangChanged(EventArgs.Empty);
        }

        public virtual Person Self { get { return this; } }

        [Remote, ColumnMember(50)]
        public virtual string Name
        {
            get { return name; }
            // Set receives the same property expression that NameChanged uses as its key in
            // Events; the other stored properties below follow this pattern.
            set { Set(() => Name, ref name, value); }
        }

        public virtual event EventHandler NameChanged
        {
            add { Events.AddHandler(() => Name, value); }
            remove { Events.RemoveHandler(() => Name, value); }
        }

        [Remote, ColumnMember(50)]
        public virtual string Vorname
        {
            get { return vorname; }
            set { Set(() => Vorname, ref vorname, value); }
        }

        public virtual event EventHandler VornameChanged
        {
            add { Events.AddHandler(() => Vorname, value); }
            remove { Events.RemoveHandler(() => Vorname, value); }
        }

        [ColumnMember(20)]
        public virtual string Titel
        {
            get { return titel; }
            set { Set(() => Titel, ref titel, value); }
        }

        public virtual event EventHandler TitelChanged
        {
            add { Events.AddHandler(() => Titel, value); }
            remove { Events.RemoveHandler(() => Titel, value); }
        }

        [PropertyMember(IsVisible = false)]
        public virtual string PersonInfoNameVorname
        {
            // Without a birth date only NameVorname is returned. With one, the text is
            // NameVorname, two spaces, a slash, the birth date in the current culture's short
            // format and the age, e.g. "X, A  / <date> (13 Jahre)" for someone aged 13.
            get
            {
                if (Geburtsdatum.HasValue)
                    return string.Format("{0}  / {1} ({2} Jahre)", NameVorname, Geburtsdatum.Value.ToShortDateString(), Alter);
                else
                    return string.Format("{0}", NameVorname);
            }
        }

        [PropertyMember]
        public virtual string Vollname
        {
            // Joins the names as "Name, Vorname" when both are non-empty, falls back to whichever
            // one is set, and gives an empty string when neither is; the text equals NameVorname
            // and is what ToString returns.
            get
            {
                if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Vorname))
                    return string.Format("{0}, {1}", Name, Vorname);
                else if (!string.IsNullOrEmpty(Name))
                    return Name;
                else if (!string.IsNullOrEmpty(Vorname))
                    return Vorname;
                else
                    return string.Empty;
            }
        }

        [PropertyMember(DisplayName = "Name, Vorname")]
        public virtual string NameVorname
        {
            get
            {
                if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Vorname))
                    return string.Format("{0}, {1}", Name, Vorname);
                else if (!string.IsNullOrEmpty(Name))
                    return Name;
                else if (!string.IsNullOrEmpty(Vorname))
                    return Vorname;
                else
                    return string.Empty;
            }
        }

        [PropertyMember(DisplayName = "Vorname Name")]
        public virtual string VornameName
        {
            // Same fallbacks as NameVorname, but the full form puts the first name first,
            // separated by a space, e.g. Name X and Vorname A give "A X".
            get
            {
                if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Vorname))
                    return string.Format("{0} {1}", Vorname, Name);
                else if (!string.IsNullOrEmpty(Name))
                    return Name;
                else if (!string.IsNullOrEmpty(Vorname))
                    return Vorname;
                else
                    return string.Empty;
            }
        }

        [ConvertedColumnMember(typeof(GenderConverter))]
        public virtual Gender? Geschlecht
        {
            get { return geschlecht; }
            set { Set(() => Geschlecht, ref geschlecht, value); }
        }

        public virtual event EventHandler GeschlechtChanged
        {
            add { Events.AddHandler(() => Geschlecht, value); }
            remove { Events.RemoveHandler(() => Geschlecht, value); }
        }

        [ColumnMember(50)]
        public virtual string Geburtsort
        {
            get { return geburtsort; }
            set { Set(() => Geburtsort, ref geburtsort, value); }
        }

        public virtual event EventHandler GeburtsortChanged
        {
            add { Events.AddHandler(() => Geburtsort, value); }
            remove { Events.RemoveHandler(() => Geburtsort, value); }
        }

        [ColumnMember(50)]
        public virtual string Beruf
        {
            get { return beruf; }
            set { Set(() => Beruf, ref beruf, value); }
        }

        public virtual event EventHandler BerufChanged
        {
            add { Events.AddHandler(() => Beruf, value); }
            remove { Events.RemoveHandler(() => Beruf, value); }
        }

        [ColumnMember(20)]
        public virtual string Familienstand
        {
            get { return familienstand; }
            set { Set(() => Familienstand, ref familienstand, value); }
        }

        public virtual event EventHandler FamilienstandChanged
        {
            add { Events.AddHandler(() => Familienstand, value); }
            remove { Events.RemoveHandler(() => Familienstand, value); }
        }

        [ColumnMember]
        public virtual DateTime? Geburtsdatum
        {
            get { return geburtsdatum; }
            set { Set(() => Geburtsdatum, ref geburtsdatum, value); }
        }

        public virtual event EventHandler GeburtsdatumChanged
        {
            add { Events.AddHandler(() => Geburtsdatum, value); }
            remove { Events.RemoveHandler(() => Geburtsdatum, value); }
        }

        [CompositionMember("FK_Person_PersonNotiz", Fetch = false)]
        public virtual PersonNotiz PersonNotiz
        {
            get { return personNotiz; }
            protected set { personNotiz = value; }
        }

        /// <summary>
        /// Reads and writes Daten on the composed PersonNotiz held in personNotiz, which starts as
        /// a new instance.
        /// </summary>
        [PropertyMember(DisplayName = "Bemerkungen")]
        public virtual string Notizen
        {
            get { return personNotiz.Daten; }
            set { personNotiz.Daten = value; }
        }

        [ColumnMember(50)]
        public virtual string Geburtsname
        {
            get { return geburtsname; }
            set { Set(() => Geburtsname, ref geburtsname, value); }
        }

        public virtual event EventHandler GeburtsnameChanged
        {
            add { Events.AddHandler(() => Geburtsname, value); }
            remove { Events.RemoveHandler(() => Geburtsname, value); }
        }

        [ColumnMember(IsVisible = false)]
        public virtual bool? Ex
        {
            get { return ex; }
            set { Set(() => Ex, ref ex, value); }
        }

        public virtual event EventHandler ExChanged
        {
            add { Events.AddHandler(() => Ex, value); }
            remove { Events.RemoveHandler(() => Ex, value); }
        }

        [ColumnMember(ColumnName = "AbgangsdatumNeu")]
        public virtual DateTime? Abgangsdatum
        {
            get { return abgangsdatum; }
            set { Set(() => Abgangsdatum, ref abgangsdatum, value); }
        }

        public virtual event EventHandler AbgangsdatumChanged
        {
            add { Events.AddHandler(() => Abgangsdatum, value); }
            remove { Events.RemoveHandler(() => Abgangsdatum, value); }
        }

        [PropertyMember]
        public virtual int? Geburtsjahrgang
        {
            get { return !Geburtsdatum.HasValue ? null : (int?)Geburtsdatum.Value.Year; }
        }

        [PropertyMember]
        public virtual int? Alter
        {
            get
            {
                if (!Geburtsdatum.HasValue) return null;
                

                // Starts from the difference of calendar years; the check below subtracts one
                // while this year's birthday is still ahead.
                int alter = DateTime.Now.Year - Geburtsdatum.Value.Year;

                // The birthday is not yet reached when today's month is earlier, or the month
                // matches and today's day is earlier. E.g. a birthday on day 15 of month 8,
                // checked on day 1 of month 3, turns a year difference of 14 into 13. Someone born
                // on day 29 of month 2 is still a year younger on day 28 of month 2 in years that
                // lack day 29.
                if (DateTime.Now.Month < Geburtsdatum.Value.Month ||
                    (DateTime.Now.Month == Geburtsdatum.Value.Month &&
                     DateTime.Now.Day < Geburtsdatum.Value.Day))
                {
                    alter--;
                }

                return alter;
            }
        }

        [CompositionMember("fkPersonAdresse")]
        public virtual Adresse Adresse
        {
            get { return adresse; }
            protected set { adresse = value; }
        }

        [StammdatenEintragMember("Staat", ColumnName = "__Nationalitaet")]
        public virtual StammdatenEintrag Nationalität
        {
            get { return nationalität; }
            set { Set(() => Nationalität, ref nationalität, value); }
        }

        public virtual event EventHandler NationalitätChanged
        {
            add { Events.AddHandler(() => Nationalität, value); }
            remove { Events.RemoveHandler(() => Nationalität, value); }
        }

        [StammdatenEintragMember("Staat", ColumnName = "__Nationalitaet2")]
        public virtual StammdatenEintrag Nationalität2
        {
            get { return nationalität2; }
            set { Set(() => Nationalität2, ref nationalität2, value); }
        }

        public virtual event EventHandler Nationalität2Changed
        {
            add { Events.AddHandler(() => Nationalität2, value); }
            remove { Events.RemoveHandler(() => Nationalität2, value); }
        }

        [StammdatenEintragMember("Konfession")]
        public virtual StammdatenEintrag Konfession
        {
            get { return konfession; }
            set { Set(() => Konfession, ref konfession, value); }
        }

        public virtual event EventHandler KonfessionChanged
        {
            add { Events.AddHandler(() => Konfession, value); }
            remove { Events.RemoveHandler(() => Konfession, value); }
        }

        [CompositionMember("FK_Person_Bitmap", Fetch = false)]
        public virtual Bitmap FotoBitmap
        {
            get { return fotoBitmap; }
            protected set { fotoBitmap = value; }
        }

        [Remote, PropertyMember]
        public virtual Picture Foto
        {
            get
            {
                // The order matters. A disposed context gives null before the composed bitmap is
                // touched, and a stored picture beats any default. Only then does Geschlecht
                // choose a default: no gender gives null, Gender.m gives FotoMann and any other
                // value gives FotoFrau.
                try
                {
                    if (Context.IsDisposed) return null;
                    if (fotoBitmap.Blob != null) return fotoBitmap.Blob;
                    if (!Geschlecht.HasValue) return null;

                    return Geschlecht == Gender.m ? BasisItemContext.FotoMann : BasisItemContext.FotoFrau;
                }
                catch (Exception ex)
                {
                    // A lazy-load failure yields no picture instead of an error. The type is
                    // matched by its full name, so no reference to the NHibernate type is needed.
                    // Every other exception is rethrown with its stack intact.
                    if (ex.GetType().FullName == "NHibernate.LazyInitializationException") return null;
                    throw;
                }
            }
            set
            {
            }
        }

        public virtual event EventHandler FotoChanged;

        [PropertyMember]
        public virtual ICollection<PersonBewegung> Bewegungen
        {
            get
            {
                return new List<PersonBewegung>();
            }
        }

        [PropertyMember(DisplayName = "E-Mail-Adressen")]
        public virtual string EMails
        {
            get
            {
                // The label is always there: a non-blank address gives "E-Mail: " plus the
                // address, and otherwise Trim leaves just "E-Mail:".
                string erg = "E-Mail: ";

                    if (!string.IsNullOrWhiteSpace(Adresse.EMail))
                        erg += Adresse.EMail;

                return erg.Trim();
            }
        }

        [PropertyMember]
        public virtual string Telefonnummern
        {
            get
            {
                try
                {
                    // Shows at most one number. The private number is used when it is non-blank,
                    // and the mobile number only otherwise. When both are blank the result is just
                    // "Telefon:", because Trim also removes the trailing spaces.
                    string erg = "Telefon: ";

                    if (!string.IsNullOrWhiteSpace(Adresse.TelefonPrivat))
                        erg += Adresse.TelefonPrivat + "  ";

                    else if (!string.IsNullOrWhiteSpace(Adresse.Mobiltelefon))
                        erg += Adresse.Mobiltelefon + "  ";

                    return erg.Trim();
                }
                catch (TargetInvocationException)
                {
                    // A TargetInvocationException while reading the address gives an empty string
                    // instead of the label.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Deletes the person's movements before the person. ToArray takes a snapshot first, so
        /// deleting an item cannot change the sequence being enumerated.
        /// </summary>
        public override void Delete()
        {
            foreach (var b in Bewegungen.ToArray())
                b.Delete();

            base.Delete();
        }

        [PropertyMember(IsVisible = true, DisplayName = "Abgegangen")]
        public virtual bool IsAbgang
        {
            // True exactly when a departure date is set; Init raises IsAbgangChanged whenever
            // Abgangsdatum changes.
            get { return Abgangsdatum.HasValue; }
        }

        public virtual event EventHandler IsAbgangChanged;

        protected virtual void OnIsAbgangChanged(EventArgs e)
        {
            if (IsAbgangChanged != null) IsAbgangChanged(this, e);
        }

        [ManyToManyMember("FK_PersonJournaleintrag_Person", "FK_PersonJournaleintrag_Journaleintrag",
            "PersonJournaleintrag")]
        public virtual ItemCollection<Journaleintrag> Journaleinträge
        {
            get { return journaleinträge; }
        }

        public virtual IEnumerable<Anhang> Anhänge
        { 
            get
            { 
                // Builds a new list on each read, holding the journal entries that are Anhang
                // instances in collection order; other entries are skipped.
                var anhänge = new List<Anhang>();

                foreach (var j in Journaleinträge)
                {
                    var a = j as Anhang;
                    if (a != null)
                        anhänge.Add(a);
                }

                return anhänge;
            }
        }

        public override string ToString()
        {
            return Vollname;
        }

        /// <summary>
        /// Orders by Name, then Vorname, using the current culture's string comparison. A null
        /// other sorts after this person.
        /// </summary>
        public virtual int CompareTo(Person other)
        {
            if (other == null) return -1;

            // Two null names count as equal without looking at Vorname, and a null own Name sorts
            // first. A non-null own Name compares as greater than a null other Name, through
            // string.CompareTo.
            if (Name == null && other.Name == null) return 0;
            if (Name == null) return -1;

            int nameComparison = Name.CompareTo(other.Name);

            // Only equal names fall through to Vorname, e.g. X, A against X, B: the names compare
            // as 0, then A against B gives a negative result.
            if (nameComparison != 0) return nameComparison;

            // Vorname follows the same null rules as Name.
            if (Vorname == null && other.Vorname == null) return 0;
            if (Vorname == null) return -1;

            return Vorname.CompareTo(other.Vorname);
        }

        public virtual int CompareTo(object obj)
        {
            // Anything that is not a Person, including null, sorts after this person.
            var person = obj as Person;
            return person != null ? CompareTo(person) : -1;
        }

        [PropertyMember]
        public virtual IEnumerable<Person> AsList
        {
            get { return new Person[] { this }; }
        }

        public virtual void Assign(Person person)
        {
            // Copies Name, Vorname, Titel, Geschlecht and the address data from person, which must
            // be non-null with a non-null Adresse. Birth data, notes, nationalities, photo and
            // journal entries are not copied.
            Name = person.Name;
            Vorname = person.Vorname;
            Titel = person.Titel;
            Geschlecht = person.Geschlecht;
            Adresse.TelefonPrivat = person.Adresse.TelefonPrivat;
            Adresse.TelefonGeschaeftlich = person.Adresse.TelefonGeschaeftlich;
            Adresse.EMail = person.Adresse.EMail;
            Adresse.Assign(person.Adresse);
        }

        public virtual void CalculateGeschlecht()
        {
            // Guesses only when no gender is stored and a non-blank first name exists, so a stored
            // value is never overwritten. Definite and usual male results map to Gender.m, and
            // definite and usual female results map to Gender.w. Any other result leaves
            // Geschlecht null.
            if (!Geschlecht.HasValue && !string.IsNullOrWhiteSpace(Vorname))
            {
                var result = GenderHelper.GenderInstance.GetGender(Vorname);

                switch (result)
                {
                    case GenderResult.Male:
                    case GenderResult.MaleUsually:
                        Geschlecht = Gender.m;
                        break;
                    case GenderResult.Female:
                    case GenderResult.FemaleUsually:
                        Geschlecht = Gender.w;
                        break;
                }
            }
        }

        public virtual bool IsValid
        {
            // A person is valid only with a non-blank Name; ErrorText gives the matching message,
            // and PersonBewegung passes both through.
            get { return !string.IsNullOrWhiteSpace(Name); }
        }

        public virtual string ErrorText
        {
            get { return "Bitte geben Sie einen Nachnamen ein."; }
        }

        /// <summary>
        /// Die Bewegung der Person mit dem spätesten Schuljahr.
        /// </summary>
        public virtual PersonBewegung FindLatestBewegung()
        {
            // Sorts by Schuljahr ascending and takes the last element. Null years sort before
            // every number, so they win only if no movement has a year. Among equal highest years
            // the stable sort keeps the original order and the last one is returned; no movements
            // give null.
            return Bewegungen.OrderBy(b => b.Schuljahr).LastOrDefault();
        }

        private string name;
        private string vorname;
        private string titel;
        private Gender? geschlecht;
        private string geburtsort;
        private string beruf;
        private string familienstand;
        private DateTime? geburtsdatum;
        private string geburtsname;
        private bool? ex;
        private DateTime? abgangsdatum;
        private StammdatenEintrag nationalität;
        private StammdatenEintrag nationalität2;
        private StammdatenEintrag konfession;
        /// <summary>
        /// The composed notes, address and photo start as new instances, so Notizen, EMails,
        /// Telefonnummern, Assign and Foto can reach them on a fresh Person; the protected setters
        /// can replace them.
        /// </summary>
        private PersonNotiz personNotiz = new PersonNotiz();
        private Adresse adresse = new Adresse();
        private Bitmap fotoBitmap = new Bitmap();
        /// <summary>
        /// Readonly: the collection instance stays the same and only its contents change.
        /// </summary>
        private readonly ItemCollection<Journaleintrag> journaleinträge = new ItemCollection<Journaleintrag>();
    }
}
