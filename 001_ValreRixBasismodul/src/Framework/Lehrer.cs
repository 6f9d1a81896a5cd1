/*
 * Models a teacher as a Mitarbeiter that owns qualification, movement and class-teacher
 * collections. Per-year movement and statistics lookups are all resolved against
 * Context.Schule.LaufendesSchuljahr, the current year or the year before it. When the teacher is
 * marked as leaving, an event handler wired in Init detaches them from their classes and from the
 * Rektor and Konrektor roles. Delete removes the qualification children before the base deletion.
 * Reading IsValid also prunes child records whose catalogue entry is still empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [TableName("Lehrer")]
    [MemberOrder("Name", "Vorname", "Geburtsdatum", "Adresse_Strasse", "Adresse_PLZ", "Adresse_Ort", "Adresse_Ortsteil")]
    public class Lehrer : Mitarbeiter
    {
        /// <summary>
        /// Created once with the object and returned by the mapped properties, so callers always
        /// work on these same instances.
        /// </summary>
        private readonly ItemCollection<LehramtEntity> lehrämter = new ItemCollection<LehramtEntity>();
        private readonly ItemCollection<LehrbefaehigungEntity> lehrbefähigungen = new ItemCollection<LehrbefaehigungEntity>();
        private readonly ItemCollection<UnterrichtsbefaehigungEntity> unterrichtsbefähigungen = new ItemCollection<UnterrichtsbefaehigungEntity>();
        private readonly ItemCollection<LehrerBewegung> lehrerBewegungen = new ItemCollection<LehrerBewegung>();
        private readonly ItemCollection<Klasse> klassenAlsKlassenlehrer = new ItemCollection<Klasse>();
        /// <summary>
        /// Built in the constructor because it needs this teacher as owner and is indexed by school
        /// year.
        /// </summary>
        private readonly LehrerStatistikzeitraumCollection statistikzeiträume;

        protected Lehrer()
        {
            statistikzeiträume = new LehrerStatistikzeitraumCollection(this);
        }

        protected override void Init()
        {
            base.Init();
            
            // Subscribed after base.Init, so the handler is wired on every instance that goes
            // through initialisation.
            this.IsAbgangChanged += Lehrer_IsAbgangChanged;
        }

        /// <summary>
        /// Runs on every IsAbgang change but acts only when it becomes true; clearing IsAbgang
        /// again restores none of the removed roles.
        /// </summary>
        void Lehrer_IsAbgangChanged(object sender, EventArgs e)
        {
            if (this.IsAbgang)
            {
                foreach (Klasse kl in this.KlassenAlsKlassenlehrer)
                {
                    kl.Klassenlehrer = null;
                }
                // The MandantId check comes before any Context.Schule access, so without a Mandant
                // nothing is looked up.
                if(this.Context.MandantId.HasValue && this.Context.Schule.Rektor == (Mitarbeiter)this)
                {
                    this.Context.Schule.Rektor = null;
                }
                if (this.Context.MandantId.HasValue && this.Context.Schule.Konrektor == (Mitarbeiter)this)
                {
                    this.Context.Schule.Konrektor = null;
                }
            }
        }

        /// <summary>
        /// Each loop walks a ToList snapshot, because deleting a child may change the collection it
        /// came from. LehrerBewegungen are not touched here.
        /// </summary>
        public override void Delete()
        {
            foreach (LehrbefaehigungEntity lb in this.Lehrbefähigungen.ToList())
            {
                lb.Delete();
            }
            foreach (LehramtEntity la in this.Lehrämter.ToList())
            {
                la.Delete();
            }
            foreach (UnterrichtsbefaehigungEntity u in this.Unterrichtsbefähigungen.ToList())
            {
                u.Delete();
            }
            base.Delete();
        }

        #region Statistikfunktionen

        /// <summary>
        /// Targets the year before LaufendesSchuljahr; with a current year of 10 it checks for and
        /// creates a Schuljahr 9 record. If LaufendesSchuljahr is null, the lifted subtraction
        /// gives null and the check matches records with a null Schuljahr. Throws
        /// InvalidOperationException when one already exists.
        /// </summary>
        public virtual void CreatePreviousBewegung()
        {
            if (this.Bewegungen.FirstOrDefault(bewegung => bewegung.Schuljahr == this.Context.Schule.LaufendesSchuljahr - 1) != null)
                throw new InvalidOperationException("Für dieses Schuljahr existiert bereits eine Bewegung.");
            LehrerBewegung bew = this.Context.Create<LehrerBewegung>();
            bew.Schuljahr = this.Context.Schule.LaufendesSchuljahr - 1;
            bew.Lehrer = this;
            // Added through the Bewegungen wrapper, which is built over LehrerBewegungen.
            this.Bewegungen.Add(bew);

            // Both properties are computed from LehrerBewegungen and have no setter, so their
            // change events have to be raised by hand after the add.
            this.OnHasPreviousBewegungChanged(EventArgs.Empty);
            this.OnPreviousBewegungChanged(EventArgs.Empty);
        }

        private bool? isNichtFürStatistik = null;
        /// <summary>
        /// The column name is spelled without the umlaut, unlike the property.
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

        [OneToManyMember("FK_Lehramt_Lehrer")]
        public virtual ItemCollection<LehramtEntity> Lehrämter
        {
            get { return lehrämter; }
        }

        [OneToManyMember("FK_Lehrbefaehigung_Lehrer")]
        public virtual ItemCollection<LehrbefaehigungEntity> Lehrbefähigungen
        {
            get { return lehrbefähigungen; }
        }

        [PropertyMember(DisplayName = "Lehrbefähigungen")]
        public virtual string LehrbefähigungenAsString
        {
            // Text comes from the collection's ToString, not from joining the entries here.
            get { return Lehrbefähigungen.ToString(); }
        }

        [OneToManyMember("FK_UBefaehigung_Lehrer")]
        public virtual ItemCollection<UnterrichtsbefaehigungEntity> Unterrichtsbefähigungen
        {
            get { return unterrichtsbefähigungen; }
        }

        /// <summary>
        /// Each read wraps LehrerBewegungen in a new PersonBewegungCollection, so two reads never
        /// return the same object.
        /// </summary>
        public override ICollection<PersonBewegung> Bewegungen
        {
            get
            {
                return new PersonBewegungCollection<LehrerBewegung>(this.LehrerBewegungen);
            }
        }

        [OneToManyMember("FK_LehrerBewegung_Lehrer")]
        public virtual ItemCollection<LehrerBewegung> LehrerBewegungen
        {
            get { return this.lehrerBewegungen; }
        }
        [PropertyMember]
        public virtual LehrerBewegung StalaBewegung
        {
            // Prefers the current year's record and falls back to the previous year's; null when
            // neither exists.
            get { return this.LehrerBewegung ?? this.PreviousBewegung; }
        }
        [PropertyMember]
        public virtual LehrerBewegung PreviousBewegung
        {
            get
            {
                // Linear scan returning the first match, so if there are duplicates for that year
                // the earliest in collection order wins.
                foreach (LehrerBewegung bew in this.LehrerBewegungen)
                {
                    if (bew.Schuljahr == Context.Schule.LaufendesSchuljahr - 1)
                        return bew;
                }
                return null;
            }
        }

        public virtual event EventHandler PreviousBewegungChanged;

        protected virtual void OnPreviousBewegungChanged(EventArgs e)
        {
            SafeHelper.InvokeSafe(PreviousBewegungChanged, this);
        }

        [PropertyMember(IsVisible = false)]
        public virtual bool HasPreviousBewegung
        {
            get { return this.PreviousBewegung != null; }
        }

        /// <summary>
        /// Raised only from CreatePreviousBewegung; other changes to LehrerBewegungen do not raise
        /// it.
        /// </summary>
        public virtual event EventHandler HasPreviousBewegungChanged;
        protected virtual void OnHasPreviousBewegungChanged(EventArgs e)
        {
            SafeHelper.InvokeSafe(HasPreviousBewegungChanged, this);
        }

        [PropertyMember]
        public virtual PersonBewegung Bewegung
        {
            get { return this.LehrerBewegung; }
        }
        [PropertyMember]
        public virtual LehrerBewegung LehrerBewegung
        {
            // Same year rule as PreviousBewegung, but for LaufendesSchuljahr itself.
            get { return this.LehrerBewegungen.FirstOrDefault(bew => bew.Schuljahr == Context.Schule.LaufendesSchuljahr); }
        }
        [OneToManyMember("FK_Klasse_Klassenlehrer", ColumnName = "Klassenlehrer")]
        public virtual ItemCollection<Klasse> KlassenAlsKlassenlehrer
        {
            get { return klassenAlsKlassenlehrer; }
        }
        public virtual bool IsRektor
        {
            // Unlike the IsAbgang handler, this reads Context.Schule without checking MandantId
            // first.
            get { return this.Context.Schule.Rektor == (Mitarbeiter)this; }
        }
        public virtual bool IsKonrektor
        {
            get { return this.Context.Schule.Konrektor == (Mitarbeiter)this; }
        }
        [PropertyMember]
        public virtual LehrerStatistikzeitraum AktiverStatistikzeitraum
        {
            get
            {
                // Without a current school year there is no key to index by, so null is returned
                // instead of calling the indexer.
                if (Context.Schule.LaufendesSchuljahr.HasValue)
                    return statistikzeiträume[Context.Schule.LaufendesSchuljahr.Value];
                else
                    return null;
            }
        }

        [PropertyMember]
        public virtual LehrerStatistikzeitraum VorherigerStatistikzeitraum
        {
            get
            {
                if (Context.Schule.LaufendesSchuljahr.HasValue)
                    return statistikzeiträume[Context.Schule.LaufendesSchuljahr.Value - 1];
                else
                    return null;
            }
        }
        #endregion

        private StammdatenEintrag abgangsgrund = null;
        [StammdatenEintragMember("Abgangsgrund")]
        public virtual StammdatenEintrag Abgangsgrund
        {
            get { return abgangsgrund; }
            set { Set(() => Abgangsgrund, ref abgangsgrund, value); }
        }
        public virtual event EventHandler AbgangsgrundChanged
        {
            add { Events.AddHandler(() => Abgangsgrund, value); }
            remove { Events.RemoveHandler(() => Abgangsgrund, value); }
        }

        private DateTime? zugangsdatum = null;
        [ColumnMember]
        public virtual DateTime? Zugangsdatum
        {
            get { return zugangsdatum; }
            set { Set(() => Zugangsdatum, ref zugangsdatum, value); }
        }
        public virtual event EventHandler ZugangsdatumChanged
        {
            add { Events.AddHandler(() => Zugangsdatum, value); }
            remove { Events.RemoveHandler(() => Zugangsdatum, value); }
        }

        private StammdatenEintrag zugangsgrund = null;
        [StammdatenEintragMember("Zugangsgrund")]
        public virtual StammdatenEintrag Zugangsgrund
        {
            get { return zugangsgrund; }
            set { Set(() => Zugangsgrund, ref zugangsgrund, value); }
        }
        
        public virtual event EventHandler ZugangsgrundChanged
        {
            add { Events.AddHandler(() => Zugangsgrund, value); }
            remove { Events.RemoveHandler(() => Zugangsgrund, value); }
        }

        private StammdatenEintrag beschaeftigungsverh_Saar;
        [SyreRixInvis(Bundesland.RLP)]
        [StammdatenEintragMember("Beschäftigungsverhältnis", DisplayName = "Beschäftigungsverhältnis")]
        public virtual StammdatenEintrag Beschaeftigungsverh_Saar
        {
            get { return beschaeftigungsverh_Saar; }
            set { Set(() => Beschaeftigungsverh_Saar, ref beschaeftigungsverh_Saar, value); }
        }
        public virtual event EventHandler Beschaeftigungsverh_SaarChanged
        {
            add { Events.AddHandler(() => Beschaeftigungsverh_Saar, value); }
            remove { Events.RemoveHandler(() => Beschaeftigungsverh_Saar, value); }
        }
        [PropertyMember(DisplayName = "Erste Lehramtsprüfung")]
        public virtual StammdatenEintrag ErsteLehramtsprüfung
        {
            get
            {
                // Picks the Lehramt with the lowest Id, not the lowest LehramtFolge. For Ids 7 and
                // 3 it returns the entry of Id 3, and it can still be null if that record has no
                // Lehramt.
                return Lehrämter.Count > 0 ? Lehrämter.OrderBy((LehramtEntity l) => l.Id).First().Lehramt : null;
            }
        }
        /// <summary>
        /// Reading this deletes incomplete children as a side effect. It runs only when
        /// base.IsValid holds, and then always reports true; children without their catalogue entry
        /// are deleted, not reported.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (base.IsValid)
                {
                    // Iterates a snapshot, because Delete on a child may change the live
                    // collection.
                    foreach (LehrbefaehigungEntity lb in this.Lehrbefähigungen.ToList())
                    {
                        if (lb.Lehrbefaehigung == null)
                        {
                            lb.Delete();
                        }
                    }
                    foreach (LehramtEntity lb in this.Lehrämter.ToList())
                    {
                        if (lb.Lehramt == null)
                        {
                            lb.Delete();
                        }
                    }
                    foreach (UnterrichtsbefaehigungEntity ub in this.Unterrichtsbefähigungen.ToList())
                    {
                        if (ub.Unterrichtsbefaehigung == null)
                        {
                            ub.Delete();
                        }
                    }
                    return true;
                }
                return false;
            }
        }
    }
}
