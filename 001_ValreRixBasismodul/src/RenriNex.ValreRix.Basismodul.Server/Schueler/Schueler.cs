/*
 * Models a pupil as a persisted Person subtype whose stored properties all follow one pattern: a
 * backing field, a setter that goes through Set, and a change event whose add and remove go
 * through Events keyed by the same property expression. The constructor prepares a lazily loaded
 * pool of ErzbPerson candidates and a sorted view over the school-career rows. Init fills null
 * flags with defaults and wires change events of stored properties to the hand-raised events of
 * derived properties such as DatumEinschulung, IsVorzeitig or HasAdresse. Derived getters compute
 * enrollment dates and type, guardians, letter addresses, phone and e-mail lists, measles proof
 * and meal participation from these fields and from Context lookups. LookupTelefon fills guardians
 * and address from matching local records or a phone-book entry, handing persons to
 * caller-supplied callbacks.
 */
namespace RenriNex.ValreRix.Basismodul {
    using RenriNex.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
	using System.Reflection;

	

	/// <summary>Der Datensatz einer einzelnen Schülerin oder eines einzelnen Schülers.</summary>
	/// <remarks>Ein Datensatz mit den Daten einer einzelnen Schülerin oder eines einzelnen Schülers.</remarks>
    [Serializable]
	[TableName("Schueler")]
    [SyreRixInvis(Bundesland.Saar, PropName = nameof(Einschulungsjahr))]
	[SyreRixInvis(Bundesland.Saar, PropName = nameof(BetreuendeSchule))]
    public class Schüler : Person {
        /// <summary>
        /// Pool of all ErzbPerson records in the store, loaded once on first use. The three
        /// candidate lists filter it and the three Create methods append to it, so a newly created
        /// person shows up in the lists without a reload. Because it is per instance, two Schüler
        /// objects each hold their own copy of the pool.
        /// </summary>
        private readonly Lazy<ItemCollection<ErzbPerson>> erzbPersonCandidates;

        /// <summary>
        /// Runs no query itself: the candidate pool is only a Lazy factory. The Schullaufbahns view
        /// can be built over schullaufbahnsIntern here because field initializers run before the
        /// constructor body, so that collection is already non-null.
        /// </summary>
        public Schüler() {
            erzbPersonCandidates = new Lazy<ItemCollection<ErzbPerson>>(() => {
                // The factory opens its own ReadCommitted transaction and materializes the query
                // with ToList inside the using block, then copies it into a List, so the pool
                // holds ready objects once the transaction is disposed.
                using (var tx = Context.BeginTransaction(System.Data.IsolationLevel.ReadCommitted)) {
                    return new ItemCollection<ErzbPerson>(Context,
                        new List<ErzbPerson>(tx.Query<ErzbPerson>().ToList()));
                }
            });

            // Sort order: rows with a Schuljahr come first, because OrderBy on !HasValue places
            // false before true; then ascending Schuljahr, then Id as a tiebreak for rows in the
            // same year. Example: rows with Schuljahr 5, null and 3 come out as 3, 5, null.
            Schullaufbahns = schullaufbahnsIntern.ToView(ls => {
                return ls.OrderBy(l => !l.Schuljahr.HasValue)
                    .ThenBy(l => l.Schuljahr)
                    .ThenBy(l => l.Id);
            });                      
        }

        /// <summary>
        /// Fills every still-null flag with a default and leaves loaded values alone, so a new
        /// record starts right-handed, without impairments, as betreuende Schule, with both parents
        /// to be written to, both parents as guardians holding the right to determine residence,
        /// and nobody liable to pay. After the defaults, handlers are attached that keep derived
        /// properties' hand-raised events in step with their stored inputs.
        /// </summary>
        protected override void Init() {
            base.Init();
			if (!Haendigkeit.HasValue) {
				Haendigkeit = Händigkeit.Rechts;
			}
			if (!Sehbeeintraechtigung.HasValue) {
				Sehbeeintraechtigung = false;
			}
			if (!Hoerbeeintraechtigung.HasValue) {
				Hoerbeeintraechtigung = false;
			}
			if (!Sprachbeeintraechtigung.HasValue) {
				Sprachbeeintraechtigung = false;
			}
			if (!BetreuendeSchule.HasValue) {
				BetreuendeSchule = true;
			}
            if (!Migrationshintergrund.HasValue) {
                Migrationshintergrund = false;
            }
            if (!ÜberweisungIsAngekommen.HasValue) {
                ÜberweisungIsAngekommen = false;
            }

			if (!IsVaterAnschreiben.HasValue) {
				IsVaterAnschreiben = true;
			}
			if (!IsMutterAnschreiben.HasValue) {
				IsMutterAnschreiben = true;
			}
			if (!IsSonstigeAnschreiben.HasValue) {
				IsSonstigeAnschreiben = false;
			}
			if (!IsVaterErziehungsberechtigt.HasValue) {
				IsVaterErziehungsberechtigt = true;
			}
			if (!IsMutterErziehungsberechtigt.HasValue) {
				IsMutterErziehungsberechtigt = true;
			}
			if (!HatMutterAufenthaltsbestimmungsrecht.HasValue) {
				HatMutterAufenthaltsbestimmungsrecht = true;
			}
			if (!HatVaterAufenthaltsbestimmungsrecht.HasValue) {
				HatVaterAufenthaltsbestimmungsrecht = true;
			}
			if (!HatSonstigeAufenthaltsbestimmungsrecht.HasValue) {
				HatSonstigeAufenthaltsbestimmungsrecht = false;
			}
			if (!IsSonstigeErziehungsberechtigt.HasValue) {
				IsSonstigeErziehungsberechtigt = false;
			}
			// The payment defaults go through the property setters, but since they assign false,
			// the mutual reset in those setters never fires here.
			if (!IsMutterZahlungspflichtig.HasValue) {
				IsMutterZahlungspflichtig = false;
			}
			if (!IsVaterZahlungspflichtig.HasValue) {
				IsVaterZahlungspflichtig = false;
			}
			if (!IsSonstigeZahlungspflichtig.HasValue) {
				IsSonstigeZahlungspflichtig = false;
			}
            // HasMutterOderVater has no stored field, so its change event is raised by hand
            // whenever either parent reference changes; Sonstige is not part of it.
            MutterChanged += (sender, e) => HasMutterOderVaterChanged?.Invoke(this, EventArgs.Empty);
            VaterChanged += (sender, e) => HasMutterOderVaterChanged?.Invoke(this, EventArgs.Empty);

            // A change of Neuzugangsart notifies each movement from Bewegungen through
            // RaiseSchulischeHerkunftChanged. Bewegungen builds a new wrapper on each read, so
            // movements added later are also covered.
            this.NeuzugangsartChanged += (sender, e) => {
                foreach (SchülerBewegung sb in this.Bewegungen) {
                    sb.RaiseSchulischeHerkunftChanged();
                }
            };

            // BeginnSchulpflicht and DatumEinschulung are both derived from Geburtsdatum through
            // GetPflichtSchuljahr, so a birth-date change raises both derived events.
            GeburtsdatumChanged += (sender, e) => {
                BeginnSchulpflichtChanged?.Invoke(this, EventArgs.Empty);
                DatumEinschulungChanged?.Invoke(this, EventArgs.Empty);
            };

            // The street, town and postal-code handlers are attached through Context.OnceFetched
            // for this.Adresse; they raise HasAdresseChanged for exactly the three fields that
            // HasAdresse tests.
            Context.OnceFetched(this.Adresse, (sender, e) => {
                this.Adresse.StrasseChanged += (s2, e2) => HasAdresseChanged.InvokeSafe(this);
                this.Adresse.OrtChanged += (s2, e2) => HasAdresseChanged.InvokeSafe(this);
                this.Adresse.PLZChanged += (s2, e2) => HasAdresseChanged.InvokeSafe(this);
            });


            // A deferment shifts DatumEinschulung by one school year and decides whether the type
            // is Verspätet, so every change of either deferment date raises the date event and
            // then runs UpdateSchülertyp.
            this.ErsteZurückstellungChanged += (sender, e) => {
                this.DatumEinschulungChanged?.Invoke(this, EventArgs.Empty);
                UpdateSchülertyp();
            };
            this.ZweiteZurückstellungChanged += (sender, e) => {
                this.DatumEinschulungChanged?.Invoke(this, EventArgs.Empty);
                UpdateSchülertyp();
            };
            // IsVorzeitig, IsNotVorzeitig and DatumEinschulung all read Schülertyp, so a type
            // change raises all three events. When UpdateSchülertyp writes a new type after a
            // deferment change, this handler is the path by which IsVorzeitig listeners learn
            // about it.
            SchülertypChanged += (sender, e) => {
                IsVorzeitigChanged?.Invoke(this, EventArgs.Empty);
                IsNotVorzeitigChanged?.Invoke(this, EventArgs.Empty);
                DatumEinschulungChanged?.Invoke(this, EventArgs.Empty);
            };

			// StammschuleErmittelt and HasAndereStammschule look up the school district from
			// street, house number and Ortsteil, so changes of street and Ortsteil raise both
			// events. These handlers are attached to this.Adresse directly, not through
			// OnceFetched.
			this.Adresse.StrasseChanged += (sender, e) => {
				StammschuleErmitteltChanged?.Invoke(this, EventArgs.Empty);
                HasAndereStammschuleChanged?.Invoke(this, EventArgs.Empty);
            };
			this.Adresse.OrtsteilChanged += (sender, e) => {
				StammschuleErmitteltChanged?.Invoke(this, EventArgs.Empty);
                HasAndereStammschuleChanged?.Invoke(this, EventArgs.Empty);
            };


            // HasMasernImpfnachweis is only a null test on the date, so its event simply follows
            // the date's own change event.
            MasernImpfnachweisDatumChanged += (sender, e) => HasMasernImpfnachweisChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Deletes the dependent school-career rows, previous schools, journal entries, meal issues
		/// and meal subsidies one by one before the pupil itself. Each loop runs over a ToList
		/// copy, so it is unaffected if Delete removes the item from the live collection while
		/// iterating.
		/// </summary>
		public override void Delete() {
            foreach (var l in Schullaufbahns.ToList()) {
                l.Delete();
            }
            foreach (var bs in BisherigeSchulen.ToList()) {
                bs.Delete();
            }
            foreach (var je in Journaleinträge.ToList()) {
                je.Delete();
            }
            foreach (var ma in mahlzeitenausgaben.ToList()) {
                ma.Delete();
            }
            foreach (var mz in mahlzeitenzuschüsse.ToList()) {
                mz.Delete();
            }
			// The pupil is deleted last, after all of its child rows.
			base.Delete();
		}

		/// <summary>Ggf. die Mutter als erziehungsberechtigte Person.</summary>
		/// <remarks>Die Erziehungsberechtigung kann sowohl an die Mutter als auch an den Vater delegiert
		/// werden.</remarks>
		[ManyToOneMember("FK_Schueler_ErzbMutter", ColumnName = "ErzbMutter", Fetch = false)]
		public virtual ErzbPerson Mutter {
			get { return mutter; }
			set { Set(() => Mutter, ref mutter, value); }
		}
		/// <summary>
		/// Handlers are stored in Events under the expression () =&gt; Mutter, the same key that
		/// the setter passes to Set, so MutterChanged subscribers, including the
		/// HasMutterOderVaterChanged relay from Init, are bound to this property.
		/// </summary>
		public virtual event EventHandler MutterChanged {
			add { Events.AddHandler(() => Mutter, value); }
			remove { Events.RemoveHandler(() => Mutter, value); }
		}
		/// <summary>
		/// Read directly by MahlzeitenZahlungspflichtiger, which uses the field rather than the
		/// property getter.
		/// </summary>
		private ErzbPerson mutter;

		/// <summary>Ggf. der Vater als erziehungsberechtigte Person.</summary>
		/// <remarks>Die Erziehungsberechtigung kann sowohl an die Mutter als auch an den Vater delegiert
		/// werden.</remarks>
		[ManyToOneMember("FK_Schueler_ErzbVater", ColumnName = "ErzbVater", Fetch = false)]
		public virtual ErzbPerson Vater {
			get { return vater; }
			set { Set(() => Vater, ref vater, value); }
		}
		public virtual event EventHandler VaterChanged {
			add { Events.AddHandler(() => Vater, value); }
			remove { Events.RemoveHandler(() => Vater, value); }
		}
		private ErzbPerson vater;

		/// <summary>Ggf. eine sonstige erziehungsberechtigte Person.</summary>
		/// <remarks>Die Erziehungsberechtigung kann sowohl an die Mutter als auch an den Vater stellvertretend
		/// durch eine sonstige Person delegiert werden.</remarks>
		[ManyToOneMember("FK_Schueler_ErzbSonstige", ColumnName = "ErzbSonstige", Fetch = false)]
		public virtual ErzbPerson Sonstige {
			get { return sonstige; }
			set { Set(() => Sonstige, ref sonstige, value); }
		}
		public virtual event EventHandler SonstigeChanged {
			add { Events.AddHandler(() => Sonstige, value); }
			remove { Events.RemoveHandler(() => Sonstige, value); }
		}
		private ErzbPerson sonstige;

        /// <summary>Eine Liste von möglichen Müttern, 
        /// eine bestehende und eine neu über 
        /// <see cref="CreateMutter()"/> anzulegende.</summary>
        public virtual IEnumerable<ErzbPerson> MutterCandidates { 
            get {
                // First access forces the lazy pool to load. Only persons with Geschlecht w are
                // offered, so a pool entry with no gender appears only among SonstigeCandidates.
                return erzbPersonCandidates.Value.Where(e => e.Geschlecht == Gender.w);
            } 
        }

        /// <summary>Create eine neue Mutter.</summary>
        public virtual object CreateMutter() {
            // Creates a person in Context, marks it w so it passes the MutterCandidates filter,
            // and appends it to the pool; it does not assign Mutter, which is left to the caller.
            // Callers such as ProcessTelefonbucheintrag cast the object result back to ErzbPerson.
            var newMutter = Context.Create<ErzbPerson>();
            newMutter.Geschlecht = Gender.w;
            this.erzbPersonCandidates.Value.Add(newMutter);
            return newMutter;
        }

        /// <summary>Eine Liste von möglichen Vätern, 
        /// eine bestehende und eine neue über 
        /// <see cref="CreateVater()"/> anzulegende.</summary>
        public virtual IEnumerable<ErzbPerson> VaterCandidates { 
            get {
                return erzbPersonCandidates.Value.Where(e => e.Geschlecht == Gender.m);
            } 
        }

        /// <summary>Create eine neue Vater.</summary>
        public virtual object CreateVater() {
            // Mirror of CreateMutter with Geschlecht m, so the new person shows up in
            // VaterCandidates and, like every pool entry, also in SonstigeCandidates.
            var newVater = Context.Create<ErzbPerson>();
            newVater.Geschlecht = Gender.m;
            this.erzbPersonCandidates.Value.Add(newVater);
            return newVater;
        }

        /// <summary>Eine Liste von möglichen sonstigen erziehungsberechtigten Personen, 
        /// eine bestehende und eine neu über 
        /// <see cref="CreateSonstige()"/> anzulegende.</summary>
        public virtual IEnumerable<ErzbPerson> SonstigeCandidates { 
            get {
                // Unfiltered, so mothers and fathers in the pool are offered as other guardians as
                // well.
                return erzbPersonCandidates.Value;
            } 
        }

        /// <summary>Create eine neue Sonstige erziehungsbeichtigte Person.</summary>
        public virtual object CreateSonstige() {
            // No gender is set, so the new person is listed only in SonstigeCandidates until a
            // Geschlecht is assigned.
            var newSonstige = Context.Create<ErzbPerson>();
            this.erzbPersonCandidates.Value.Add(newSonstige);
            return newSonstige;
        }

		/// <summary>Die Korrektur des Beginns der Schulpflicht.</summary>
		/// <remarks>Der Beginn der Schulpflicht kann bspw. vom Gesetz, Gerichtsentscheidung abgewichen
		/// werden. Ist <see cref="BeginnSchulpflichtManuell"/> auf <see langword="true"/> gesetzt,
		/// kommt das hier festzulegende Datum zum Tragen.</remarks>
        [ColumnMember(DisplayName = "Beginn Schulpflicht", IsVisible = false)]
		public virtual DateTime? BeginnSchulpflichtKorr {
			get { return beginnSchulpflichtKorr; }
			set { Set(() => BeginnSchulpflichtKorr, ref beginnSchulpflichtKorr, value); }
		}
		public virtual event EventHandler BeginnSchulpflichtKorrChanged {
			add { Events.AddHandler(() => BeginnSchulpflichtKorr, value); }
			remove { Events.RemoveHandler(() => BeginnSchulpflichtKorr, value); }
		}
		private DateTime? beginnSchulpflichtKorr;

		/// <summary>Legt fest, ob der korrigierte Beginn der Schulpflicht berücksichtigt werden soll.
		/// <seealso cref="BeginnSchulpflichtKorr"/></summary>
        [ColumnMember(DisplayName = "Beginn Schulpflicht manuell", IsVisible = false)]
		public virtual bool? BeginnSchulpflichtManuell {
			get { return beginnSchulpflichtManuell; }
			set { Set(() => BeginnSchulpflichtManuell, ref beginnSchulpflichtManuell, value); }
		}
		public virtual event EventHandler BeginnSchulpflichtManuellChanged {
			add { Events.AddHandler(() => BeginnSchulpflichtManuell, value); }
			remove { Events.RemoveHandler(() => BeginnSchulpflichtManuell, value); }
		}
		private bool? beginnSchulpflichtManuell;

		/// <summary>Der korrigierte Beginn der Schulpflicht, wenn <see cref="BeginnSchulpflichtManuell"/>
		/// auf <see langword="true"/> gesetzt ist, der mutmaßlich tatsächliche Beginn der Schulpflicht
		/// ansonsten.</summary>
        [PropertyMember(DisplayName = "Beginn der Schulpflicht")]
        public virtual DateTime? BeginnSchulpflichtTatsächlich {
            get {
                // Only an explicit true selects the correction; null and false both fall back to
                // the computed BeginnSchulpflicht. With the flag true and BeginnSchulpflichtKorr
                // null, the result is null rather than the computed date.
                if (beginnSchulpflichtManuell != true) {
                    return this.BeginnSchulpflicht;
                } else {
                    return beginnSchulpflichtKorr;
                }
            }
        }

		/// <summary>Die Korrektur des Datums der ersten Einschulung, also die Aufnahme in eine
		/// Klasse.</summary>
		/// <remarks>Das Datum der Einschulung kann bspw. bei Zurückstellung oder bei 
		/// vorzeitigem Schulstart abweichen. Ist <see cref="DatumEinschulungManuell"/> auf 
		/// <see langword="true"/> gesetzt,
		/// kommt das hier festzulegende Datum zum Tragen.</remarks>
        [ColumnMember(DisplayName = "Datum erste Einschulung", IsVisible = false)]
		public virtual DateTime? DatumEinschulungKorr {
			get { return datumEinschulungKorr; }
			set { 
                Set(() => DatumEinschulungKorr, ref datumEinschulungKorr, value);
            }
		}
		public virtual event EventHandler DatumEinschulungKorrChanged {
			add { Events.AddHandler(() => DatumEinschulungKorr, value); }
			remove { Events.RemoveHandler(() => DatumEinschulungKorr, value); }
		}
        private DateTime? datumEinschulungKorr;

		/// <summary>Legt fest, ob der korrigierte Beginn der Schulpflicht berücksichtigt werden soll.
		/// <seealso cref="DatumEinschulungKorr"/></summary>
        [ColumnMember(DisplayName = "Datum erste Einschulung manuell", IsVisible = false)]
		public virtual bool? DatumEinschulungManuell {
            get { return datumEinschulungManuell; }
            set { 
                Set(() => DatumEinschulungManuell, ref datumEinschulungManuell, value); 
            }
		}
		public virtual event EventHandler DatumEinschulungManuellChanged {
			add { Events.AddHandler(() => DatumEinschulungManuell, value); }
			remove { Events.RemoveHandler(() => DatumEinschulungManuell, value); }
		}
        private bool? datumEinschulungManuell;

		/// <summary>Das Datume der korrigierten ersten Einschulung, wenn 
		/// <see cref="DatumEinschulungManuell"/> auf <see langword="true"/> gesetzt ist, 
		/// andernfalls ist es der mutmaßliche Tag der ersten Einschulung.</summary>
        [PropertyMember(DisplayName = "Datum der Einschulung")]
        public virtual DateTime? DatumEinschulungTatsächlich {
            get {
                // Same switch as BeginnSchulpflichtTatsächlich: only datumEinschulungManuell ==
                // true uses the stored correction, which may itself be null. Otherwise the
                // computed DatumEinschulung is returned, already shifted by deferments and early
                // enrollment.
                if (datumEinschulungManuell != true) {
                    return this.DatumEinschulung;
                } else {
                    return datumEinschulungKorr;
                }
            }
        }

		/// <summary>Zeigt an, ob der Vater das Aufenthaltsbestimmungsrecht für das Kind hat.</summary>
        [ColumnMember(ColumnName = "VaterAufenthaltsbestrecht", DisplayName = "Vater Aufenthaltsbest.recht?")]
		public virtual bool? HatVaterAufenthaltsbestimmungsrecht {
			get { return hatVaterAufenthaltsbestimmungsrecht; }
			set { 
                Set(() => HatVaterAufenthaltsbestimmungsrecht, ref hatVaterAufenthaltsbestimmungsrecht, value); 
            }
		}
		public virtual event EventHandler HatVaterAufenthaltsbestimmungsrechtChanged {
			add { Events.AddHandler(() => HatVaterAufenthaltsbestimmungsrecht, value); }
			remove { Events.RemoveHandler(() => HatVaterAufenthaltsbestimmungsrecht, value); }
		}
		private bool? hatVaterAufenthaltsbestimmungsrecht;

		/// <summary>Zeigt an, ob der Vater das Kind erziehungsberechtigt ist.</summary>
        [ColumnMember(DisplayName = "Vater erziehungsber.?")]
		public virtual bool? IsVaterErziehungsberechtigt {
			get { return isVaterErziehungsberechtigt; }
			set { Set(() => IsVaterErziehungsberechtigt, ref isVaterErziehungsberechtigt, value); }
		}
		public virtual event EventHandler IsVaterErziehungsberechtigtChanged {
			add { Events.AddHandler(() => IsVaterErziehungsberechtigt, value); }
			remove { Events.RemoveHandler(() => IsVaterErziehungsberechtigt, value); }
		}
		private bool? isVaterErziehungsberechtigt;

		/// <summary>Zeigt an, ob die Mutter das Aufenthaltsbestimmungsrecht für das Kind hat.</summary>
        [ColumnMember(DisplayName = "Mutter Aufenthaltsbest.recht?", ColumnName = "MutterAufenthaltsbestrecht")]
		public virtual bool? HatMutterAufenthaltsbestimmungsrecht {
			get { return hatMutterAufenthaltsbestimmungsrecht; }
			set { 
                Set(() => HatMutterAufenthaltsbestimmungsrecht, ref hatMutterAufenthaltsbestimmungsrecht, value); 
            }
		}
		public virtual event EventHandler HatMutterAufenthaltsbestimmungsrechtChanged {
			add { Events.AddHandler(() => HatMutterAufenthaltsbestimmungsrecht, value); }
			remove { Events.RemoveHandler(() => HatMutterAufenthaltsbestimmungsrecht, value); }
		}
		private bool? hatMutterAufenthaltsbestimmungsrecht;

		/// <summary>Zeigt an, ob die Mutter das Kind erziehungsberechtigt ist.</summary>
        [ColumnMember(DisplayName = "Mutter erziehungsber.?")]
		public virtual bool? IsMutterErziehungsberechtigt {
			get { return isMutterErziehungsberechtigt; }
			set { Set(() => IsMutterErziehungsberechtigt, ref isMutterErziehungsberechtigt, value); }
		}
		public virtual event EventHandler IsMutterErziehungsberechtigtChanged {
			add { Events.AddHandler(() => IsMutterErziehungsberechtigt, value); }
			remove { Events.RemoveHandler(() => IsMutterErziehungsberechtigt, value); }
		}
		private bool? isMutterErziehungsberechtigt;

		/// <summary>Zeigt an, ob die sonstige Person das Aufenthaltsbestimmungsrecht für das Kind hat.</summary>
        [ColumnMember(DisplayName = "Sonstige Aufenthaltsbest.recht?", ColumnName = "SonstigeAufenthaltsbestrecht")]
		public virtual bool? HatSonstigeAufenthaltsbestimmungsrecht {
			get { return hatSontigeAufenthaltsbestimmungsrecht; }
			set { 
                Set(() => HatSonstigeAufenthaltsbestimmungsrecht, 
                    ref hatSontigeAufenthaltsbestimmungsrecht, value); 
            }
		}
		public virtual event EventHandler HatSonstigeAufenthaltsbestimmungsrechtChanged {
			add { Events.AddHandler(() => HatSonstigeAufenthaltsbestimmungsrecht, value); }
			remove { Events.RemoveHandler(() => HatSonstigeAufenthaltsbestimmungsrecht, value); }
		}
		private bool? hatSontigeAufenthaltsbestimmungsrecht;

		/// <summary>Zeigt an, ob die sonstige Person das Kind erziehungsberechtigt ist.</summary>
        [ColumnMember(DisplayName = "Sonstige erziehungsber.?")]
		public virtual bool? IsSonstigeErziehungsberechtigt {
			get { return isSonstigeErziehungsberechtigt; }
			set { Set(() => IsSonstigeErziehungsberechtigt, ref isSonstigeErziehungsberechtigt, value); }
		}
		public virtual event EventHandler IsSonstigeErziehungsberechtigtChanged {
			add { Events.AddHandler(() => IsSonstigeErziehungsberechtigt, value); }
			remove { Events.RemoveHandler(() => IsSonstigeErziehungsberechtigt, value); }
		}
		private bool? isSonstigeErziehungsberechtigt;

        /// <summary>
        /// At most one of mother, father and other is liable when the flags are changed through
        /// these three setters. Assigning true first sets the other two to false through their own
        /// setters and then stores this value. Assigning false or null touches only this flag, so
        /// all three can end up false.
        /// </summary>
        [ColumnMember(DisplayName = "Mutter zahlungspflichtig?")]
        public virtual bool? IsMutterZahlungspflichtig {
			get { return isMutterZahlungspflichtig; }
			set {
                // Because the resets run before Set, the other two already read false when this
                // value is stored. The inner setters receive false, so they do not cascade back
                // into this one.
                if (value == true) {
                    IsVaterZahlungspflichtig = false;
                    IsSonstigeZahlungspflichtig = false;
                }
                Set(() => IsMutterZahlungspflichtig, ref isMutterZahlungspflichtig, value); 
            }
		}
		public virtual event EventHandler IsMutterZahlungspflichtigChanged {
			add { Events.AddHandler(() => IsMutterZahlungspflichtig, value); }
			remove { Events.RemoveHandler(() => IsMutterZahlungspflichtig, value); }
		}
		private bool? isMutterZahlungspflichtig;

        [ColumnMember(DisplayName = "Vater zahlungspflichtig?")]
        public virtual bool? IsVaterZahlungspflichtig {
			get { return isVaterZahlungspflichtig; }
			set {
                // Same mutual reset as IsMutterZahlungspflichtig, clearing mother and other before
                // storing.
                if (value == true) {
                    IsMutterZahlungspflichtig = false;
                    IsSonstigeZahlungspflichtig = false;
                }
                Set(() => IsVaterZahlungspflichtig, ref isVaterZahlungspflichtig, value); 
            }
		}
		public virtual event EventHandler IsVaterZahlungspflichtigChanged {
			add { Events.AddHandler(() => IsVaterZahlungspflichtig, value); }
			remove { Events.RemoveHandler(() => IsVaterZahlungspflichtig, value); }
		}
		private bool? isVaterZahlungspflichtig;

        [ColumnMember(DisplayName = "Sonstige zahlungspflichtig?")]
        public virtual bool? IsSonstigeZahlungspflichtig {
			get { return isSonstigeZahlungspflichtig; }
			set {
                // Same mutual reset, clearing father and mother before storing.
                if (value == true) {
                    IsVaterZahlungspflichtig = false;
                    IsMutterZahlungspflichtig = false;
                }
                Set(() => IsSonstigeZahlungspflichtig, ref isSonstigeZahlungspflichtig, value); 
            }
		}
		public virtual event EventHandler IsSonstigeZahlungspflichtigChanged {
			add { Events.AddHandler(() => IsSonstigeZahlungspflichtig, value); }
			remove { Events.RemoveHandler(() => IsSonstigeZahlungspflichtig, value); }
		}
		private bool? isSonstigeZahlungspflichtig;

        /// <summary>Die Person, die als des Schülers erziehungsberechtigt zudem
        /// zahlungspflichtig ist.</summary>
        [PropertyMember]
        public virtual ErzbPerson ZahlungspflichtigePerson {
            // Returns the first of Mutter, Vater and Sonstige that is both assigned and flagged
            // liable. A true flag for a role without a person yields no substitute: with
            // IsVaterZahlungspflichtig true, Vater null and the other flags false, the result is
            // null.
            get {
                if (this.Mutter != null && this.IsMutterZahlungspflichtig == true) {
                    return this.Mutter;
                }
                if (this.Vater != null && this.IsVaterZahlungspflichtig == true) {
                    return this.Vater;
                }
                if (this.Sonstige != null && this.IsSonstigeZahlungspflichtig == true) {
                    return this.Sonstige;
                }
                return null;
            }
        }

        [PropertyMember]
        public virtual ErzbPerson ErsteErzbPerson { 
            // Priority order is Mutter, Vater, Sonstige. A person counts only when assigned and
            // its guardian flag is exactly true, so a null flag is treated like false.
            get {
                if (this.Mutter != null && this.IsMutterErziehungsberechtigt == true) {
                    return this.Mutter;
                }
                if (this.Vater != null && this.IsVaterErziehungsberechtigt == true) {
                    return this.Vater;
                }
                if (this.Sonstige != null && this.IsSonstigeErziehungsberechtigt == true) {
                    return this.Sonstige;
                }
                return null;
            }
        }

        [PropertyMember]
        public virtual ErzbPerson ZweiteErzbPerson { 
            // Returns the next eligible guardian after ErsteErzbPerson in the same order. If the
            // first is Mutter, Vater then Sonstige are tried; if the first is Vater, only
            // Sonstige; if the first is Sonstige, nothing follows. Example: Mutter eligible, Vater
            // not, Sonstige eligible gives Sonstige.
            get {
                // This comparison also holds when there is no first person and Mutter is null.
                // Vater and Sonstige are then checked again, and since neither qualified as first,
                // the result is null.
                if (ErsteErzbPerson == Mutter) {
                    if (this.Vater != null && this.IsVaterErziehungsberechtigt == true) {
                        return this.Vater;
                    }
                    if (this.Sonstige != null && this.IsSonstigeErziehungsberechtigt == true) {
                        return this.Sonstige;
                    }
                } else if (ErsteErzbPerson == Vater && this.Sonstige != null && this.IsSonstigeErziehungsberechtigt == true) {
                    return this.Sonstige;
                }
                return null;
            }
        }

        [PropertyMember(DisplayName = "Erste erzb. Person Nachname")]
        public virtual string ErsteErzbName { 
            get {
                // The five ErsteErzb* properties read name and address fields of ErsteErzbPerson
                // through Safe with null as the fallback argument, so they follow whichever
                // guardian ErsteErzbPerson selects at the moment of reading.
                return this.ErsteErzbPerson.Safe(e => e.Name, null);
            }
        }

        [PropertyMember(DisplayName = "Erste erzb. Person Vorname")]
        public virtual string ErsteErzbVorname { 
            get {
                return this.ErsteErzbPerson.Safe(e => e.Vorname, null);
            }
        }

        [PropertyMember(DisplayName = "Erste erzb. Person Straße")]
        public virtual string ErsteErzbStraße { 
            get {
                return this.ErsteErzbPerson.Safe(e => e.Adresse.Strasse, null);
            }
        }

        [PropertyMember(DisplayName = "Erste erzb. Person PLZ")]
        public virtual string ErsteErzbPLZ { 
            get {
                return this.ErsteErzbPerson.Safe(e => e.Adresse.PLZ, null);
            }
        }

        [PropertyMember(DisplayName = "Erste erzb. Person Ort")]
        public virtual string ErsteErzbOrt { 
            get {
                return this.ErsteErzbPerson.Safe(e => e.Adresse.Ort, null);
            }
        }

        /// <summary>
        /// Read by AdresseVater, which yields an address for the father only when this flag is
        /// exactly true; Init defaults it to true.
        /// </summary>
        [ColumnMember(IsVisible = true, DisplayName = "Vater anschreiben?")]
		public virtual bool? IsVaterAnschreiben {
			get { return isVaterAnschreiben; }
			set { Set(() => IsVaterAnschreiben, ref isVaterAnschreiben, value); }
		}
		public virtual event EventHandler IsVaterAnschreibenChanged {
			add { Events.AddHandler(() => IsVaterAnschreiben, value); }
			remove { Events.RemoveHandler(() => IsVaterAnschreiben, value); }
		}
		private bool? isVaterAnschreiben;

        [ColumnMember(IsVisible = true, DisplayName = "Mutter anschreiben?")]
		public virtual bool? IsMutterAnschreiben {
			get { return isMutterAnschreiben; }
			set { Set(() => IsMutterAnschreiben, ref isMutterAnschreiben, value); }
		}
		public virtual event EventHandler IsMutterAnschreibenChanged {
			add { Events.AddHandler(() => IsMutterAnschreiben, value); }
			remove { Events.RemoveHandler(() => IsMutterAnschreiben, value); }
		}
		private bool? isMutterAnschreiben;

        [ColumnMember(IsVisible = true, DisplayName = "Sonstige anschreiben?")]
		public virtual bool? IsSonstigeAnschreiben {
			get { return isSonstigeAnschreiben; }
			set { Set(() => IsSonstigeAnschreiben, ref isSonstigeAnschreiben, value); }
		}
		public virtual event EventHandler IsSonstigeAnschreibenChanged {
			add { Events.AddHandler(() => IsSonstigeAnschreiben, value); }
			remove { Events.RemoveHandler(() => IsSonstigeAnschreiben, value); }
		}
		private bool? isSonstigeAnschreiben;

		/// <summary>Die ID des Schülers bei der Landesstelle.</summary>
		[ColumnMember(DisplayName = "LLS SchülerID", ColumnName = "SchuelerId")]
		public virtual int? SchülerId {
			get { return schülerId; }
			set { Set(() => SchülerId, ref schülerId, value); }
		}
		public virtual event EventHandler SchülerIdChanged {
			add { Events.AddHandler(() => SchülerId, value); }
			remove { Events.RemoveHandler(() => SchülerId, value); }
		}
		private int? schülerId;


		/// <summary>Die LLS-EWO-ID der betreuenden Person.</summary>
		[ColumnMember(50, DisplayName = "EWO Merkmal SB", ColumnName = "EwoMerkmalSb", IsBrowsable = false, IsVisible = false)]
		public virtual string EwoMerkmalSbObsolete {
			// The six *Obsolete string properties keep their mapped column names through
			// ColumnName and are hidden from browsing and display by IsBrowsable and IsVisible set
			// to false.
			get { return ewoMerkmalSb; }
			set { Set(() => EwoMerkmalSbObsolete, ref ewoMerkmalSb, value); }
		}
		public virtual event EventHandler EwoMerkmalSbObsoleteChanged {
			add { Events.AddHandler(() => EwoMerkmalSbObsolete, value); }
			remove { Events.RemoveHandler(() => EwoMerkmalSbObsolete, value); }
		}
		private string ewoMerkmalSb;

		/// <summary>Der Bezug zum Vertragsgegenstand bei der LLS-Fibu.</summary>
		[ColumnMember(50, DisplayName = "Vertragsgegenstand", ColumnName = "LLSVertragsgegenstand", IsBrowsable = false, IsVisible = false)]
		public virtual string LlsVertragsgegenstandObsolete {
			get { return llsVertragsgegenstand; }
			set { Set(() => LlsVertragsgegenstandObsolete, ref llsVertragsgegenstand, value); }
		}
		public virtual event EventHandler LlsVertragsgegenstandObsoleteChanged {
			add { Events.AddHandler(() => LlsVertragsgegenstandObsolete, value); }
			remove { Events.RemoveHandler(() => LlsVertragsgegenstandObsolete, value); }
		}
		private string llsVertragsgegenstand;

		/// <summary>Die Geschäftspartner-ID der betreuenden Person bei der LLS-Fibu.</summary>
		[ColumnMember(50, DisplayName = "Geschäftspartner SB", ColumnName = "LLSGeschaeftspartnerSb", IsBrowsable = false, IsVisible = false)]
		public virtual string LlsGeschaeftspartnerSbObsolete {
			get { return llsGeschaeftspartnerSb; }
			set { Set(() => LlsGeschaeftspartnerSbObsolete, ref llsGeschaeftspartnerSb, value); }
		}
		public virtual event EventHandler LlsGeschaeftspartnerSbObsoleteChanged {
			add { Events.AddHandler(() => LlsGeschaeftspartnerSbObsolete, value); }
			remove { Events.RemoveHandler(() => LlsGeschaeftspartnerSbObsolete, value); }
		}
		private string llsGeschaeftspartnerSb;


		/// <summary>Die LLS-EWO-ID der betreuenden Person (Folgeschuljahr).</summary>
		[ColumnMember(50, DisplayName = "EWO Merkmal SB Folgejahr", ColumnName = "EwoMerkmalSbFollow", IsBrowsable = false, IsVisible = false)]
		public virtual string EwoMerkmalSbFollowObsolete {
			get { return ewoMerkmalSbFollow; }
			set { Set(() => EwoMerkmalSbFollowObsolete, ref ewoMerkmalSbFollow, value); }
		}
		public virtual event EventHandler EwoMerkmalSbFollowObsoleteChanged {
			add { Events.AddHandler(() => EwoMerkmalSbFollowObsolete, value); }
			remove { Events.RemoveHandler(() => EwoMerkmalSbFollowObsolete, value); }
		}
		private string ewoMerkmalSbFollow;

		/// <summary>Der Bezug zum Vertragsgegenstand bei der LLS-Fibu (Folgeschuljahr).</summary>
		[ColumnMember(50, DisplayName = "Vertragsgegenstand Folgejahr", ColumnName = "LLSVertragsgegenstandFollow", IsBrowsable = false, IsVisible = false)]
		public virtual string LlsVertragsgegenstandFollowObsolete {
			get { return llsVertragsgegenstandFollow; }
			set { Set(() => LlsVertragsgegenstandFollowObsolete, ref llsVertragsgegenstandFollow, value); }
		}
		public virtual event EventHandler LlsVertragsgegenstandFollowObsoleteChanged {
			add { Events.AddHandler(() => LlsVertragsgegenstandFollowObsolete, value); }
			remove { Events.RemoveHandler(() => LlsVertragsgegenstandFollowObsolete, value); }
		}
		private string llsVertragsgegenstandFollow;

		/// <summary>Die Geschäftspartner-ID der betreuenden Person bei der LLS-Fibu (Folgeschuljahr).</summary>
		[ColumnMember(50, DisplayName = "Geschäftspartner SB Folgejahr", ColumnName = "LLSGeschaeftspartnerSbFollow", IsBrowsable = false, IsVisible = false)]
		public virtual string LlsGeschaeftspartnerSbFollowObsolete {
			get { return llsGeschaeftspartnerSbFollow; }
			set { Set(() => LlsGeschaeftspartnerSbFollowObsolete, ref llsGeschaeftspartnerSbFollow, value); }
		}
		public virtual event EventHandler LlsGeschaeftspartnerSbFollowObsoleteChanged {
			add { Events.AddHandler(() => LlsGeschaeftspartnerSbFollowObsolete, value); }
			remove { Events.RemoveHandler(() => LlsGeschaeftspartnerSbFollowObsolete, value); }
		}
		private string llsGeschaeftspartnerSbFollow;


		/// <summary>Die Händigkeit des Schülers, sofern bekannt.</summary>
		[ConvertedColumnMember(typeof(HändigkeitConverter), DisplayName = "Händigkeit")]
		public virtual Händigkeit? Haendigkeit {
			get { return haendigkeit; }
			set { Set(() => Haendigkeit, ref haendigkeit, value); }
		}
		public virtual event EventHandler HaendigkeitChanged {
			add { Events.AddHandler(() => Haendigkeit, value); }
			remove { Events.RemoveHandler(() => Haendigkeit, value); }
		}
		private Händigkeit? haendigkeit;


		/// <summary>Eine Sehbehinderung des Schülers, sofern bekannt.</summary>
		[ColumnMember(DisplayName = "Sehbeeinträchtigung")]
		public virtual bool? Sehbeeintraechtigung {
			get { return sehbeeintraechtigung; }
			set { Set(() => Sehbeeintraechtigung, ref sehbeeintraechtigung, value); }
		}
		public virtual event EventHandler SehbeeintraechtigungChanged {
			add { Events.AddHandler(() => Sehbeeintraechtigung, value); }
			remove { Events.RemoveHandler(() => Sehbeeintraechtigung, value); }
		}
		private bool? sehbeeintraechtigung;

		/// <summary>Eine Hörbehinderung der Schülerin, des Schülers, sofern bekannt.</summary>
		[ColumnMember(DisplayName = "Hörbeeinträchtigung")]
		public virtual bool? Hoerbeeintraechtigung {
			get { return hoerbeeintraechtigung; }
			set { Set(() => Hoerbeeintraechtigung, ref hoerbeeintraechtigung, value); }
		}
		public virtual event EventHandler HoerbeeintraechtigungChanged {
			add { Events.AddHandler(() => Hoerbeeintraechtigung, value); }
			remove { Events.RemoveHandler(() => Hoerbeeintraechtigung, value); }
		}
		private bool? hoerbeeintraechtigung;

		/// <summary>Eine Sprachbehinderung der Schülerin, des Schülers, sofern bekannt.</summary>
		[ColumnMember(DisplayName = "Sprachbeeinträchtigung")]
		public virtual bool? Sprachbeeintraechtigung {
			get { return sprachbeeintraechtigung; }
			set { Set(() => Sprachbeeintraechtigung, ref sprachbeeintraechtigung, value); }
		}
		public virtual event EventHandler SprachbeeintraechtigungChanged {
			add { Events.AddHandler(() => Sprachbeeintraechtigung, value); }
			remove { Events.RemoveHandler(() => Sprachbeeintraechtigung, value); }
		}
		private bool? sprachbeeintraechtigung;


        /// <summary>Sofern die Schülerin, der Schüler von Sehschädigung, körperlicher und motorischer Entwicklung,
		/// Sprachbehinderung, Hörbehinderung, allgemeiner Lernbehinderung, Lernbehinderung oder psychisch und sozialer 
		/// Entwicklung bedroht ist, hier das genaue Behinderungsbild eintragen.</summary>
		[ColumnMember(1000, DisplayName = "Beeinträchtigung")]
		public virtual string Beeintraechtigung {
			get { return beeintraechtigung; }
			set { Set(() => Beeintraechtigung, ref beeintraechtigung, value); }
		}
		public virtual event EventHandler BeeintraechtigungChanged {
			add { Events.AddHandler(() => Beeintraechtigung, value); }
			remove { Events.RemoveHandler(() => Beeintraechtigung, value); }
		}
		private string beeintraechtigung;

        /// <summary>Das Zuzugsjahr.</summary>
		[ColumnMember]
		public virtual int? Zuzugsjahr {
			get { return zuzugsjahr; }
			set { Set(() => Zuzugsjahr, ref zuzugsjahr, value); }
		}
		public virtual event EventHandler ZuzugsjahrChanged {
			add { Events.AddHandler(() => Zuzugsjahr, value); }
			remove { Events.RemoveHandler(() => Zuzugsjahr, value); }
		}
		private int? zuzugsjahr;


        /// <summary>Hier soll festgelegt werden, ob die Schule die betreuende Schule ist.</summary>
		[ColumnMember(DisplayName = "Betreuende Schule")]
		public virtual bool? BetreuendeSchule {
			get { return betreuendeSchule; }
			set { Set(() => BetreuendeSchule, ref betreuendeSchule, value); }
		}
		public virtual event EventHandler BetreuendeSchuleChanged {
			add { Events.AddHandler(() => BetreuendeSchule, value); }
			remove { Events.RemoveHandler(() => BetreuendeSchule, value); }
		}
		private bool? betreuendeSchule;


		/// <summary>Das Jahr der Einschulung.</summary>
		[ColumnMember]
		public virtual int? Einschulungsjahr {
			get { return einschulungsjahr; }
			set { Set(() => Einschulungsjahr, ref einschulungsjahr, value); }
		}
		public virtual event EventHandler EinschulungsjahrChanged {
			add { Events.AddHandler(() => Einschulungsjahr, value); }
			remove { Events.RemoveHandler(() => Einschulungsjahr, value); }
		}
		private int? einschulungsjahr;

        /// <summary>Zeigt an, ob die Schülerin, der Schüler Ausländerin, Ausländer ist.</summary>
        [PropertyMember(DisplayName = "Ausländer")]
        [SyreRixInvis(Bundesland.RLP)]
        public virtual bool? IsAusländer {
            // For RLP the result is null when Nationalität is missing and otherwise true for any
            // nationality entry whose Id is not "000".
            get {
                switch (Context.Bundesland) {
                    case Bundesland.RLP: {
                        if (this.Nationalität == null) {
                            return null;
                        } else {
                            return this.Nationalität.Id != "000";
                        }
                    }
                }
                throw new NotImplementedException();
            }
        }

        /// <summary>Der Arzt, Ärztin, Zahnarzt oder Zahnärztin des Kindes.</summary>
		[ManyToOneMember("FK_Schueler_Arzt")]
		public virtual Arzt Arzt {
			get { return arzt; }
			set { Set(() => Arzt, ref arzt, value); }
		}
		public virtual event EventHandler ArztChanged {
			add { Events.AddHandler(() => Arzt, value); }
			remove { Events.RemoveHandler(() => Arzt, value); }
		}
		private Arzt arzt;
		/// <summary>
		/// These three candidate lists come straight from Context and are shared by all pupils,
		/// unlike the per-instance ErzbPerson pool.
		/// </summary>
		public virtual IEnumerable<Arzt> ArztCandidates {
			get { return Context.ArztCandidates; }
		}

        /// <summary>Die Krankenkasse des Schülers, der Schülerin.</summary>
        [ManyToOneMember("FK_Schueler_Krankenkasse")]
		public virtual Krankenkasse Krankenkasse {
			get { return krankenkasse; }
			set { Set(() => Krankenkasse, ref krankenkasse, value); }
		}
		public virtual event EventHandler KrankenkasseChanged {
			add { Events.AddHandler(() => Krankenkasse, value); }
			remove { Events.RemoveHandler(() => Krankenkasse, value); }
		}
		private Krankenkasse krankenkasse;
		public virtual IEnumerable<Krankenkasse> KrankenkasseCandidates {
			get { return Context.KrankenkasseCandidates; }
		}

        /// <summary>Die Fremdschule, an die der Schüler überwiesen oder abgemeldet wird.</summary>
        [ManyToOneMember("FK_Schueler_Fremdschule", DisplayName = "Weiterführende Schule")]
		public virtual Fremdschule WeiterfuehrendeSchule {
			get { return weiterfuehrendeSchule; }
			set { Set(() => WeiterfuehrendeSchule, ref weiterfuehrendeSchule, value); }
		}
		/// <summary>
		/// Named FremdschuleChanged but keyed to WeiterfuehrendeSchule, so subscribers hear about
		/// changes of that property.
		/// </summary>
		public virtual event EventHandler FremdschuleChanged {
			add { Events.AddHandler(() => WeiterfuehrendeSchule, value); }
			remove { Events.RemoveHandler(() => WeiterfuehrendeSchule, value); }
		}
		private Fremdschule weiterfuehrendeSchule;
		public virtual IEnumerable<Fremdschule> WeiterfuehrendeSchuleCandidates {
			get { return Context.FremdschuleCandidates; }
		}

		/// <summary>Das Land, in dem der Schüler geboren ist.</summary>
		[StammdatenEintragMember("Staat")]
		public virtual StammdatenEintrag Geburtsland {
			get { return geburtsland; }
			set { Set(() => Geburtsland, ref geburtsland, value); }
		}
		public virtual event EventHandler GeburtslandChanged {
			add { Events.AddHandler(() => Geburtsland, value); }
			remove { Events.RemoveHandler(() => Geburtsland, value); }
		}
		private StammdatenEintrag geburtsland;


		/// <summary>Das Bundesland, in dem der Schüler wohnt bei ausschließlichem Wohnsitz in Deutschland
		/// (Inland).</summary>
		[StammdatenEintragMember("Bundesland")]
		public virtual StammdatenEintrag Wohnbundesland {
			get { return wohnbundesland; }
			set { Set(() => Wohnbundesland, ref wohnbundesland, value); }
		}
		public virtual event EventHandler WohnbundeslandChanged {
			add { Events.AddHandler(() => Wohnbundesland, value); }
			remove { Events.RemoveHandler(() => Wohnbundesland, value); }
		}
		private StammdatenEintrag wohnbundesland;

		/// <summary>Das Land, außerhalb von Deutschland, in dem der Schüler wohnt / lebt.</summary>
		[StammdatenEintragMember("Staat")]
		public virtual StammdatenEintrag Wohnland {
			get { return wohnland; }
			set { Set(() => Wohnland, ref wohnland, value); }
		}
		public virtual event EventHandler WohnlandChanged {
			add { Events.AddHandler(() => Wohnland, value); }
			remove { Events.RemoveHandler(() => Wohnland, value); }
		}
		private StammdatenEintrag wohnland;

		/// <summary>Der Status, ob der Schüler von einem bestimmten Ort zugezogen ist,
		/// Aussiedler, Asylbewerber ist.</summary>
		[StammdatenEintragMember("Herkunft")]
		public virtual StammdatenEintrag Herkunft {
			get { return herkunft; }
			set { Set(() => Herkunft, ref herkunft, value); }
		}
		public virtual event EventHandler HerkunftChanged {
			add { Events.AddHandler(() => Herkunft, value); }
			remove { Events.RemoveHandler(() => Herkunft, value); }
		}
		private StammdatenEintrag herkunft;

		/// <summary>Das Land, aus dem der Schüler zugezogen ist (soll es unklar sein,
		/// was unter Herkunft angegeben werden muss).</summary>
		[StammdatenEintragMember("Staat")]
		public virtual StammdatenEintrag Herkunftsland {
			get { return herkunftsland; }
			set { Set(() => Herkunftsland, ref herkunftsland, value); }
		}
		public virtual event EventHandler HerkunftslandChanged {
			add { Events.AddHandler(() => Herkunftsland, value); }
			remove { Events.RemoveHandler(() => Herkunftsland, value); }
		}
		private StammdatenEintrag herkunftsland;

		/// <summary>Hier werden die Sprachkenntnisse, idealerweise mit Bezug zum
		/// europäischen Referenzrahmen hinterlegt, sofern bekannt.</summary>
		[StammdatenEintragMember("Sprachkenntnis")]
		public virtual StammdatenEintrag Sprachkenntnis {
			get { return sprachkenntnis; }
			set { Set(() => Sprachkenntnis, ref sprachkenntnis, value); }
		}
		public virtual event EventHandler SprachkenntnisChanged {
			add { Events.AddHandler(() => Sprachkenntnis, value); }
			remove { Events.RemoveHandler(() => Sprachkenntnis, value); }
		}
		private StammdatenEintrag sprachkenntnis;


		/// <summary>
		/// Stores the enrollment type as a Stammdaten entry in column __SchuelerTyp. The code
		/// treats Id "0" as early, "1" as on time and "2" as late, as the comments in IsVorzeitig
		/// and UpdateSchülertyp mark.
		/// </summary>
		[StammdatenEintragMember("Schülertyp", ColumnName = "__SchuelerTyp")]
		public virtual StammdatenEintrag Schülertyp {
			get { return schülertyp; }
			set { Set(() => Schülertyp, ref schülertyp, value); }
		}
		public virtual event EventHandler SchülertypChanged {
			add { Events.AddHandler(() => Schülertyp, value); }
			remove { Events.RemoveHandler(() => Schülertyp, value); }
		}
		private StammdatenEintrag schülertyp;	

        /// <summary>Das Foto des Kindes.</summary>
        /// <remarks>Ist das eigene Foto leer, werden Jungenbild und Mädchenbild an seiner Stelle
        /// zurückgegeben.</remarks>
		public override Picture Foto {
			// Returns null once the Context is disposed. Otherwise the stored picture, or, if none
			// is stored, a placeholder from BasisItemContext: FotoKindM for m and FotoKindW for
			// every other non-null Geschlecht; null when Geschlecht is null.
			get {
				try {
					if (Context.IsDisposed) {
						return null;
					}
					if (FotoBitmap.Blob != null) {
						return FotoBitmap.Blob;
					} else {
						if (Geschlecht == null) {
							return null;
						} else {
							return Geschlecht == Gender.m ? BasisItemContext.FotoKindM : BasisItemContext.FotoKindW;
						}
					}
				} catch (Exception ex) {
					// The exception is matched by its full type name, so only NHibernate's
					// LazyInitializationException from reading a not yet loaded picture turns into
					// null. Any other exception is rethrown by the bare throw with its stack trace
					// intact.
					if (ex.GetType().FullName == "NHibernate.LazyInitializationException") {
						return null;
					} else {
						throw;
					}
				}
			}
			// Writes pass the value unchanged to the Person-level Foto.
			set {
				base.Foto = value;
			}
		}

        /// <summary>
        /// Each read wraps SchülerBewegungen in a new PersonBewegungCollection, exposing the
        /// pupil's movements through the Person-level collection type that Init's Neuzugangsart
        /// handler iterates.
        /// </summary>
        public override ICollection<PersonBewegung> Bewegungen {
            get {
                return new PersonBewegungCollection<SchülerBewegung>(SchülerBewegungen);
            }
        }

		/// <summary>Die Schülerbewegungen, d.h. An-, Ab-, Zu- und Wegmeldungen</summary>
		[OneToManyMember("FK_SchuelerBewegung_Schueler")]
		public virtual ItemCollection<SchülerBewegung> SchülerBewegungen {
            get { return schülerBewegungen; }
		}
		/// <summary>
		/// Readonly and initialized here, so SchülerBewegungen is never null; EnsureBewegung
		/// searches this field directly.
		/// </summary>
		private readonly ItemCollection<SchülerBewegung> schülerBewegungen = new ItemCollection<SchülerBewegung>();

        /// <summary>Zeigt an, ob es sich um einen Linkshänder, eine Linkshänderin handelt.</summary>
        [PropertyMember(DisplayName = "Linkshänder")]
        public virtual bool? IsLinkshänder {
            // Null when handedness is unknown, otherwise true only for Links.
            get {
                if (this.Haendigkeit == null) {
                    return null;
                } else {
                    return this.Haendigkeit == Händigkeit.Links;
                }
            }
            // Maps true to Links and both false and null to Rechts, so this setter never restores
            // an unknown handedness.
            set {
                if (value == true) {
                    this.Haendigkeit = Händigkeit.Links;
                } else {
                    this.Haendigkeit = Händigkeit.Rechts;
                }
            }
        }

        /// <summary>Zeigt an, ob es sich um eine Asylbewerberin, einen Asylbewerber handelt (nur im RLP relevant).</summary>
        [PropertyMember(DisplayName = "Asylbewerber")]
        [SyreRixInvis(Bundesland.RLP)]
        public virtual bool? IsAsylbewerber {
            // In RLP: true when Herkunft has Id "1", false for any other Herkunft, null when
            // Herkunft is unset.
            get {
                switch (Context.Bundesland) {
                    case Bundesland.RLP: {
                        if (this.Herkunft == null) {
                            return null;
                        } else {
                            return this.Herkunft.Id == "1";
                        }
                    }
                }
                throw new NotImplementedException();
            }
            // Only true changes Herkunft, to the Herkunft entry with Id "1", or to null if
            // Stammdaten has no such entry. False and null leave Herkunft unchanged, so setting
            // false does not clear an existing asylum entry.
            set {
                if (value == true) {
                    this.Herkunft = Context.Stammdaten["Herkunft"].Einträge.FirstOrDefault(eintrag => eintrag.Id == "1");
                }
            }
        }

        /// <summary>Zeigt an, ob es sich um einen Aussiedler, eine Aussiedlerin handelt (nur im RLP relevant).</summary>
        [PropertyMember(DisplayName = "Aussiedler")]
        [SyreRixInvis(Bundesland.RLP)]
        public virtual bool? IsAussiedler {
            // Same pattern as IsAsylbewerber, tied to the Herkunft entry with Id "2".
            get {
                switch (Context.Bundesland) {
                    case Bundesland.RLP: {
                        if (this.Herkunft == null) {
                            return null;
                        } else {
                            return this.Herkunft.Id == "2";
                        }
                    }
                }
                throw new NotImplementedException();
            }
            // As in IsAsylbewerber, only true writes Herkunft; FirstOrDefault yields null if the
            // entry is missing.
            set {
                if (value == true) {
                    this.Herkunft = Context.Stammdaten["Herkunft"].Einträge.FirstOrDefault(eintrag => eintrag.Id == "2");
                }
            }
        }

		/// <summary>Die Gemeinde, in der der Schüler wohnt bzw. lebt.</summary>
		[PropertyMember]
		public virtual GemeindeEintrag Gemeinde {
			// Walks from Wohnland to a Gemeinde entry. Abroad, and inland outside Bundesland "12",
			// the entry is found by comparing the Bezeichnung case-insensitively with the names of
			// entries flagged Land or Bundesland, falling back to GemeindeSonstigesAusland or
			// GemeindeSonstige. Example: Wohnland "000" with a Wohnbundesland whose Bezeichnung
			// matches no flagged entry gives GemeindeSonstige.
			get {
				if (Wohnland == null) return null;

				// Im Inland?
				if (Wohnland.Id == "000") {
					// Inland without a Bundesland gives null rather than a fallback entry.
					if (Wohnbundesland == null) return null;

					// Im eigenen Bundesland, Unterscheidung nach Ort und Ortsteil:
					if (Wohnbundesland.Id == "12") {
						// Both Ort and Ortsteil are required; if either is null or empty the
						// lookup is skipped and null returned.
						if (string.IsNullOrEmpty(Adresse.Ort) || string.IsNullOrEmpty(Adresse.Ortsteil)) return null;
						return Context.Stammdaten.GetGemeindeOrSonstige(Adresse.Ort, Adresse.Ortsteil);
					}

					// In einem anderen Bundesland:
					foreach (var gemeindeEintrag in Context.Stammdaten.Gemeinden) {
						// ToLower on both sides makes the match case-insensitive. Only entries
						// with the Bundesland flag take part, so an ordinary town whose name
						// equals a state's name is not chosen; the first match wins.
						if (gemeindeEintrag.Bundesland && Wohnbundesland.Bezeichnung.ToLower() == gemeindeEintrag.Gemeinde.ToLower()) {
							return gemeindeEintrag;
						}
					}
					return Context.Stammdaten.GemeindeSonstige;
				}

				// Im Ausland
				if (Wohnland.Id != "000") {
					foreach (var gemeindeEintrag in Context.Stammdaten.Gemeinden) {
						if (gemeindeEintrag.Land && Wohnland.Bezeichnung.ToLower() == gemeindeEintrag.Gemeinde.ToLower()) {
							return gemeindeEintrag;
						}
					}
					return Context.Stammdaten.GemeindeSonstigesAusland;
				}

				return null;
			}
		}


		/// <summary>Wird ausgelöst, sobald <see cref="IsVorzeitig"/> sich geändert hat.</summary>
		public virtual event EventHandler IsVorzeitigChanged;

		/// <summary>Zeigt an, ob das Kind vorzeitig (vor dem oder im Jahr des Beginns der Schulpflicht, 
        /// vgl. Gesetz zur Neuregelung der Einschulung im Saarland) eingeschult wird.</summary>
        [PropertyMember(DisplayName = "Einschulung vorzeitig")]
		public virtual bool? IsVorzeitig {
			// Never null: a missing Schülertyp reads as false, and so do types "1" and "2".
			get { return Schülertyp != null && Schülertyp.Id == "0"; }
			// Null clears Schülertyp. True picks type "0" and then clears both deferments. False
			// picks "2" when a deferment date exists, else "1". First throws
			// InvalidOperationException if the Schülertyp Stammdaten lacks the needed entry.
			set {
				if (value == null) Schülertyp = null;
				else if (value == true) {
					Schülertyp = Context.Stammdaten["Schülertyp"].Einträge
                        .First(eintrag => eintrag.Id == "0"); // Vorzeitig
                    // When these assignments raise the deferment change events, the handlers from
                    // Init raise DatumEinschulungChanged and run UpdateSchülertyp, which can write
                    // Schülertyp again.
                    ErsteZurückstellung = null;
                    ZweiteZurückstellung = null;
				} else if (ErsteZurückstellung != null || ZweiteZurückstellung != null) {
					Schülertyp = Context.Stammdaten["Schülertyp"].Einträge
						.First(eintrag => eintrag.Id == "2"); // Verspätet
				} else {
					Schülertyp = Context.Stammdaten["Schülertyp"].Einträge
						.First(eintrag => eintrag.Id == "1"); // Fristgemäß
				}
			}
		}

		/// <summary>Wird ausgelöst, sobal sich das Kriterium "Einschulung nicht vorzeitig" ändert.
		/// <seealso cref="IsNotVorzeitig"/></summary>
		public virtual event EventHandler IsNotVorzeitigChanged;

        [PropertyMember(IsVisible = false)]
		public virtual bool? IsNotVorzeitig {
			// IsVorzeitig never returns null, so this getter gives true or false. The setter
			// inverts its value and passes null through, which clears Schülertyp.
			get { return IsVorzeitig.HasValue ? (bool?)!IsVorzeitig.Value : null; }
			set { IsVorzeitig = value.HasValue ? (bool?)!value.Value : null; }
		}

        /// <summary>Passt den Schülertyp an die eingetragenen Zurückstellungen an.</summary>
        private void UpdateSchülertyp() {
            // Any deferment date forces type "2". When none is left and the type is still "2", it
            // falls back to "1". Types "0", "1" and null are kept when there is no deferment, so
            // removing a deferment never marks a pupil early.
            if (ErsteZurückstellung.HasValue || ZweiteZurückstellung.HasValue) {
                Schülertyp = Context.Stammdaten["Schülertyp"].Einträge
                    .First(eintrag => eintrag.Id == "2"); // Verspätet
            } else if (Schülertyp != null && Schülertyp.Id == "2") {
                Schülertyp = Context.Stammdaten["Schülertyp"].Einträge
                    .First(eintrag => eintrag.Id == "1"); // Fristgemäß
            }
        }

        /// <summary>Die Art der Einschulung (vorzeitig, fristgemäß, verspätet oder wiederholt).</summary>
        [PropertyMember]
        public virtual Einschulung Einschulung {
            // In RLP a repetition of level Eins in the current school year wins over everything;
            // then the type decides, with a missing type counting as Fristgemäß. Example: type "1"
            // with a deferment date set still yields Fristgemäß, because the type is tested before
            // the deferment dates.
            get {
                switch (Context.Bundesland) {
                    case Bundesland.RLP: {
                        // LaufendesSchuljahr.Value requires the current school year to be set; if
                        // it is null, the nullable access throws InvalidOperationException.
                        if (IsNichtVersetzt(Klassenstufe.Eins, Context.Schule.LaufendesSchuljahr.Value) || IsZurückgetreten(Klassenstufe.Eins, Context.Schule.LaufendesSchuljahr.Value)) {
                            return Einschulung.Wiederholt;
                        }
                        if (Schülertyp == null) {
                            return Einschulung.Fristgemäß;
                        }
                        if (Schülertyp.Id == "0") {
                            return Einschulung.Vorzeitig;
                        }
                        if (Schülertyp.Id == "1") {
                            return Einschulung.Fristgemäß;
                        }
                        // Reached only when the type is neither "0" nor "1", so a deferment date
                        // turns any other stored type into Verspätet.
                        if (ErsteZurückstellung.HasValue || ZweiteZurückstellung.HasValue) {
                            return Einschulung.Verspätet;
                        }
                        if (Schülertyp.Id == "2") {
                            return Einschulung.Verspätet;
                        }
                        return Einschulung.Fristgemäß;
                    }
                }
                throw new NotImplementedException(string.Format("Nicht implementiert für Bundesland: {0}", Context.Bundesland));
            }
        }

        /// <summary>
        /// This and IsZurueckgestellt compare the computed Einschulung, so they are never null
        /// despite the nullable type, and both are false for Vorzeitig and Wiederholt.
        /// </summary>
        [PropertyMember(DisplayName = "Einschulung altersgemäß")]
        public virtual bool? IsAltersgemaess {
            get { return this.Einschulung == Einschulung.Fristgemäß; }
        }

        [PropertyMember(DisplayName = "Einschulung zurückgestellt")]
        public virtual bool? IsZurueckgestellt {
            get { return this.Einschulung == Einschulung.Verspätet; }
        }

        /// <summary>Zeigt an, ob die Klassenstufe wegen Nichtversetzung wiederholt wurde.</summary>
        public virtual bool IsNichtVersetzt(Klassenstufe ks, int schuljahr) {
            // True when the level occurs in more than one school-career row and the repetition is
            // not counted as a withdrawal in the given year. Example: level Eins in two rows of
            // different years, each year holding a single row, gives true; schuljahr matters only
            // through IsZurückgetreten.
            return Schullaufbahns.Count(laufbahn => laufbahn.Klassenstufe == ks) > 1 && !IsZurückgetreten(ks, schuljahr);
        }

        /// <summary>Zeigt an, ob im angegebenen Schuljahr in die Klassenstufe zurückgetreten wurde.</summary>
        public virtual bool IsZurückgetreten(Klassenstufe ks, int schuljahr) {
            // Both counts must exceed one: the level appears in more than one row, and the given
            // school year appears in more than one row. The counts are independent, so the two
            // rows in that year need not be of level ks.
            if (Schullaufbahns.Count(laufbahn => laufbahn.Klassenstufe == ks) > 1
                && Schullaufbahns.Count(laufbahn => laufbahn.Schuljahr == schuljahr) > 1) {
                return true;
            }
            return false;
        }

        /// <summary>Die Art des Neuzugangs.</summary>
        [StammdatenEintragMember("Neuzugangsart")]
        public virtual StammdatenEintrag Neuzugangsart {
            get { return neuzugangsart; }
            set { Set(() => Neuzugangsart, ref neuzugangsart, value); }
        }
        public virtual event EventHandler NeuzugangsartChanged {
            add { Events.AddHandler(() => Neuzugangsart, value); }
            remove { Events.RemoveHandler(() => Neuzugangsart, value); }
        }
        private StammdatenEintrag neuzugangsart;

		/// <summary>Der Ersteinschulungstermin kann sich für einen Schüler durch Zurückstellung oder vorzeitige
		/// Einschulung ergeben.
        /// Dieses Datum legt den ersten Zurückstellungstermin fest.</summary>
        [ColumnMember(ColumnName = "ErsteZurueckstellung", DisplayName = "Erste Zurückstellung")]
		public virtual DateTime? ErsteZurückstellung {
			get { return ersteZurückstellung; }
			set {
                // Only the value is stored here; DatumEinschulungChanged and UpdateSchülertyp
                // follow from the handler that Init attaches to ErsteZurückstellungChanged.
                Set(() => ErsteZurückstellung, ref ersteZurückstellung, value); 
            }
		}
		public virtual event EventHandler ErsteZurückstellungChanged {
			add { Events.AddHandler(() => ErsteZurückstellung, value); }
			remove { Events.RemoveHandler(() => ErsteZurückstellung, value); }
		}
		private DateTime? ersteZurückstellung;


        /// <summary>Der Ersteinschulungstermin kann sich für einen Schüler durch Zurückstellung oder vorzeitige
        /// Einschulung ergeben.
        /// Dieses Datum legt den zweiten Zurückstellungstermin fest.</summary>
        [ColumnMember(ColumnName = "ZweiteZurueckstellung", DisplayName = "Zweite Zurückstellung")]
		public virtual DateTime? ZweiteZurückstellung {
			get { return zweiteZurückstellung; }
			set {
                // Counts like the first deferment: each of the two adds one school year in
                // DatumEinschulung, and either one alone makes UpdateSchülertyp choose type "2".
                Set(() => ZweiteZurückstellung, ref zweiteZurückstellung, value);
            }
		}
		public virtual event EventHandler ZweiteZurückstellungChanged {
			add { Events.AddHandler(() => ZweiteZurückstellung, value); }
			remove { Events.RemoveHandler(() => ZweiteZurückstellung, value); }
		}
		private DateTime? zweiteZurückstellung;

        /// <summary>Hier soll angegeben werden, ob das Kind an einem schulischen Kooperationsjahr in Kinderägrten
        /// teilgenommen hat.</summary>
        [ColumnMember(DisplayName = "Teilnahme Kooperationsjahr")]
        public virtual bool? IsTeilnKooperationsjahr {
			get { return isTeilnKooperationsjahr; }
			set { Set(() => IsTeilnKooperationsjahr, ref isTeilnKooperationsjahr, value); }
		}
		public virtual event EventHandler IsTeilnKooperationsjahrChanged {
			add { Events.AddHandler(() => IsTeilnKooperationsjahr, value); }
			remove { Events.RemoveHandler(() => IsTeilnKooperationsjahr, value); }
		}
		private bool? isTeilnKooperationsjahr;

        /// <summary>Hier soll angegeben werden, ob das Kind an einer Sprachfördermaßnahme vor der Einschulung 
        /// teilgenommen hat.</summary>
        [ColumnMember(DisplayName = "Teilnahme Sprachfördermaßnahme")]
        public virtual bool? IsTeilnSprachfoerder {
			get { return isTeilnSprachfoerder; }
			set { Set(() => IsTeilnSprachfoerder, ref isTeilnSprachfoerder, value); }
		}
		public virtual event EventHandler IsTeilnSprachfoerderChanged {
			add { Events.AddHandler(() => IsTeilnSprachfoerder, value); }
			remove { Events.RemoveHandler(() => IsTeilnSprachfoerder, value); }
		}
		private bool? isTeilnSprachfoerder;


        /// <summary>Ab wann ist das Kind im Kindergarten bzw.
        /// in der Kindertageseinrichtung?</summary>
        [ColumnMember(DisplayName = "SchulKiGa vom")]
        public virtual DateTime? SKiGaVom {
			get { return sKiGaVom; }
			set { Set(() => SKiGaVom, ref sKiGaVom, value); }
		}
		public virtual event EventHandler SKiGaVomChanged {
			add { Events.AddHandler(() => SKiGaVom, value); }
			remove { Events.RemoveHandler(() => SKiGaVom, value); }
		}
		private DateTime? sKiGaVom;

        /// <summary>Bis wann ist das Kind im Kindergarten bzw.
        /// in der Kindertageseinrichtung?</summary>
        [ColumnMember(DisplayName = "SchulKiGa bis")]
        public virtual DateTime? SKiGaBis {
			get { return sKiGaBis; }
			set { Set(() => SKiGaBis, ref sKiGaBis, value); }
		}
		public virtual event EventHandler SKiGaBisChanged {
			add { Events.AddHandler(() => SKiGaBis, value); }
			remove { Events.RemoveHandler(() => SKiGaBis, value); }
		}
		private DateTime? sKiGaBis;

        /// <summary>In welchem Kindergarten bzw. in welcher Kindertageseinrichtung ist, war das Kind?</summary>
        [ColumnMember(200, DisplayName = "SchulKiGa in")]
        public virtual string SKiGaIn {
            get { return sKiGaIn; }
            set { Set (() => SKiGaIn, ref sKiGaIn, value); }
        }
        public virtual event EventHandler SKiGaInChanged {
            add { Events.AddHandler (() => SKiGaIn, value); }
            remove { Events.RemoveHandler (() => SKiGaIn, value); }
        }
		private string sKiGaIn;

        /// <summary>Das Datum der freiwilligen Zurückstellung.</summary>
		[ColumnMember(200, DisplayName = "Zurückgetreten am", ColumnName = "FreiwZurueckAm")]
		public virtual DateTime? FreiwZurückAm {
			get { return freiwZurückAm; }
			set { Set(() => FreiwZurückAm, ref freiwZurückAm, value); }
		}
		public virtual event EventHandler FreiwZurückAmChanged {
			add { Events.AddHandler(() => FreiwZurückAm, value); }
			remove { Events.RemoveHandler(() => FreiwZurückAm, value); }
		}
		private DateTime? freiwZurückAm;

        /// <summary>Sprachförderungsmaßnahme bei (freiwilliger) Zurückstellung.</summary>
        [ColumnMember(200, DisplayName = "Fördermaßnahme bei Zurückstellung", ColumnName = "FoerderMZurueckstellung")]
		public virtual string FörderMZurückstellung {
			get { return förderMZurückstellung; }
			set { Set(() => FörderMZurückstellung, ref förderMZurückstellung, value); }
		}
		public virtual event EventHandler FörderMZurückstellungChanged {
			add { Events.AddHandler(() => FörderMZurückstellung, value); }
			remove { Events.RemoveHandler(() => FörderMZurückstellung, value); }
		}
		private string förderMZurückstellung;


		/// <summary>Die vom Schüler zuletzt besuchte Klasse (z.B. 3a).</summary>
		[ColumnMember(31, DisplayName = "Letzte Klasse")]
		public virtual string LetzteKlasse {
			get { return letzteKlasse; }
			set { Set(() => LetzteKlasse, ref letzteKlasse, value); }
		}
		public virtual event EventHandler LetzteKlasseChanged {
			add { Events.AddHandler(() => LetzteKlasse, value); }
			remove { Events.RemoveHandler(() => LetzteKlasse, value); }
		}
		private string letzteKlasse;

		/// <summary>Das Datum der Aufnahme an dieser Schule.</summary>
		[ColumnMember(DisplayName = "Eintritt in die hiesige Schule")]
		public virtual DateTime? EintrittHiesigeSchule {
			get { return eintrittHiesigeSchule; }
			set { Set(() => EintrittHiesigeSchule, ref eintrittHiesigeSchule, value); }
		}
		public virtual event EventHandler EintrittHiesigeSchuleChanged {
			add { Events.AddHandler(() => EintrittHiesigeSchule, value); }
			remove { Events.RemoveHandler(() => EintrittHiesigeSchule, value); }
		}
		private DateTime? eintrittHiesigeSchule;


		/// <summary>Die bisher besuchten Schulen.</summary>
		[OneToManyMember("FK_BisherigeSchulen_Schüler")]
		public virtual ItemCollection<BisherigeSchule> BisherigeSchulen {
			get { return bisherigeSchulen; }
		}
		private readonly ItemCollection<BisherigeSchule> bisherigeSchulen = new ItemCollection<BisherigeSchule>();


		/// <summary>Die intern verwendete Liste der Schullaufbahnen, d.h. in welchen Klassen für wie lang gewesen</summary>
		[OneToManyMember("FK_Schullaufbahn_Schüler", IsBrowsable = false, IsVisible = false)]
		public virtual ItemCollection<Schullaufbahn> SchullaufbahnsIntern {
			// Persisted collection that the constructor passes to ToView to build the sorted
			// Schullaufbahns view.
			get { return schullaufbahnsIntern; }
		}
		/// <summary>
		/// Readonly and initialized with the field, which the constructor relies on when it builds
		/// the view.
		/// </summary>
		private readonly ItemCollection<Schullaufbahn> schullaufbahnsIntern = new ItemCollection<Schullaufbahn>();

		/// <summary>Die Liste der Schullaufbahnen, d.h. in welchen Klassen für wie lang gewesen</summary>
		[PropertyMember]
        public virtual IObservableView<Schullaufbahn> Schullaufbahns {
            // Get-only property assigned once in the constructor; Delete, IsValid,
            // Schulbesuchsjahre and the repetition checks all read rows through this sorted view.
            get;
        }

		/// <summary>Die Anzahl der Jahre, die das Kind bereits zur Schule geht.</summary>
        [PropertyMember]
		public virtual int? Schulbesuchsjahre {
            get {
                // Max over nullable values ignores null entries and returns null for an empty
                // list, so a pupil without school-career rows has null here. Example:
                // Schulbesuchsjahr values 1, null, 2 give 2.
                return Schullaufbahns.Max(sl => sl.Schulbesuchsjahr);
            }
		}

		/// <summary>Die Anzahl der Schuljahre, die das Kind mindestens an der Schule verbleiben muss (Schulpflicht).
        /// Dieser Wert ergibt sich üblichweise aus der Differenz zum aktuellen Schulbesuchsjahr.</summary>
		[ColumnMember]
		public virtual int? Schulpflichtjahre {
			get { return schulpflichtjahre; }
			set { Set(() => Schulpflichtjahre, ref schulpflichtjahre, value); }
		}
		public virtual event EventHandler SchulpflichtjahreChanged {
			add { Events.AddHandler(() => Schulpflichtjahre, value); }
			remove { Events.RemoveHandler(() => Schulpflichtjahre, value); }
		}
		private int? schulpflichtjahre;

        /// <summary>Falls zurückgetreten; eine Klasse bzw. Klassenstufe des zurückgetretenen Zeitraums.</summary>
        [ColumnMember(31, DisplayName = "Zurückgetreten Klasse", ColumnName = "ZurueckgetretenKlasse")]
		public virtual string ZurückgetretenKlasse {
			get { return zurückgetretenKlasse; }
			set { Set(() => ZurückgetretenKlasse, ref zurückgetretenKlasse, value); }
		}
		public virtual event EventHandler ZurückgetretenKlasseChanged {
			add { Events.AddHandler(() => ZurückgetretenKlasse, value); }
			remove { Events.RemoveHandler(() => ZurückgetretenKlasse, value); }
		}
		private string zurückgetretenKlasse;


		/// <summary>Wenn die Schule die andere überwiesen hat: am</summary>
		[ColumnMember(DisplayName = "Überweisung am", ColumnName = "UeberweisungAm")]
		public virtual DateTime? ÜberweisungAm {
			get { return überweisungAm; }
			set { Set(() => ÜberweisungAm, ref überweisungAm, value); }
		}
		public virtual event EventHandler ÜberweisungAmChanged {
			add { Events.AddHandler(() => ÜberweisungAm, value); }
			remove { Events.RemoveHandler(() => ÜberweisungAm, value); }
		}
		private DateTime? überweisungAm;

		/// <summary>Wenn die Schule die andere überwiesen hat: an</summary>
		[ColumnMember(200, DisplayName = "Überweisung an", ColumnName = "UeberweisungAn")]
		public virtual string ÜberweisungAn {
			get { return überweisungAn; }
			set { Set(() => ÜberweisungAn, ref überweisungAn, value); }
		}
		public virtual event EventHandler ÜberweisungAnChanged {
			add { Events.AddHandler(() => ÜberweisungAn, value); }
			remove { Events.RemoveHandler(() => ÜberweisungAn, value); }
		}
		private string überweisungAn;


		/// <summary>Hat das Kind die überwiesende Schule besucht?</summary>
		[ColumnMember(DisplayName = "Überweisung ist angekommen", ColumnName = "UeberweisungIsAngekommen")]
		public virtual bool? ÜberweisungIsAngekommen {
			get { return überweisungIsAngekommen; }
			set { Set(() => ÜberweisungIsAngekommen, ref überweisungIsAngekommen, value); }
		}
		public virtual event EventHandler ÜberweisungIsAngekommenChanged {
			add { Events.AddHandler(() => ÜberweisungIsAngekommen, value); }
			remove { Events.RemoveHandler(() => ÜberweisungIsAngekommen, value); }
		}
		private bool? überweisungIsAngekommen;


		/// <summary>Ist der Schüler vom Sportunterricht befreit? Begründung?</summary>
		[ColumnMember(200, DisplayName = "Befreiung Sportunterricht")]
		public virtual string BefreiungSportunterricht {
            get { return befreiungSportunterricht; }
            set { Set(() => BefreiungSportunterricht, ref befreiungSportunterricht, value); }
		}
		public virtual event EventHandler BefreiungSportunterrichtChanged {
			add { Events.AddHandler(() => BefreiungSportunterricht, value); }
			remove { Events.RemoveHandler(() => BefreiungSportunterricht, value); }
		}
		private string befreiungSportunterricht;

		/// <summary>Ist der Schüler vom Religionsunterricht abgemeldet? Warum?</summary>
		[ColumnMember(200, DisplayName = "Abmeldung Religionsunterricht")]
		public virtual string AbmeldungReligion {
			get { return abmeldungReligion; }
			set { Set(() => AbmeldungReligion, ref abmeldungReligion, value); }
		}
		public virtual event EventHandler AbmeldungReligionChanged {
			add { Events.AddHandler(() => AbmeldungReligion, value); }
			remove { Events.RemoveHandler(() => AbmeldungReligion, value); }
		}
		private string abmeldungReligion;


		/// <summary>Nimmt der Schüler an einer Fördermaßnahme teil?</summary>
		[ColumnMember(200, DisplayName = "Teiln. an Fördermaßenahmen", ColumnName = "TeilnahmeFoerdermassnahmen")]
		public virtual string TeilnahmeFördermaßnahmen {
			get { return teilnahmeFördermaßnahmen; }
			set { Set(() => TeilnahmeFördermaßnahmen, ref teilnahmeFördermaßnahmen, value); }
		}
		public virtual event EventHandler TeilnahmeFördermaßnahmenChanged {
			add { Events.AddHandler(() => TeilnahmeFördermaßnahmen, value); }
			remove { Events.RemoveHandler(() => TeilnahmeFördermaßnahmen, value); }
		}
		private string teilnahmeFördermaßnahmen;

		/// <summary>Nimmt der Schüler an einer freiwilligen Unterrichtsveranstaltung teil?</summary>
		[ColumnMember(200, DisplayName = "Teiln. an freiw. Unterrichtsveranst.", ColumnName = "TeilnFreiwUntVeranst")]
		public virtual string TeilnahmeFreiwilligeUntVeranstaltung {
			get { return teilnahmeFreiwilligeUntVeranstaltung; }
			set { Set(() => TeilnahmeFreiwilligeUntVeranstaltung, ref teilnahmeFreiwilligeUntVeranstaltung, value); }
		}
		public virtual event EventHandler TeilnahmeFreiwilligeUntVeranstaltungChanged {
			add { Events.AddHandler(() => TeilnahmeFreiwilligeUntVeranstaltung, value); }
			remove { Events.RemoveHandler(() => TeilnahmeFreiwilligeUntVeranstaltung, value); }
		}
		private string teilnahmeFreiwilligeUntVeranstaltung;


		/// <summary>Hat das Kind einen individuellen Förderplan?</summary>
		[ColumnMember(DisplayName = "Individueller Förderplan")]
		public virtual bool? HasIndividuellerFoerderplan {
			get { return hasIndividuellerFoerderplan; }
			set { Set(() => HasIndividuellerFoerderplan, ref hasIndividuellerFoerderplan, value); }
		}
		public virtual event EventHandler HasIndividuellerFoerderplanChanged {
			add { Events.AddHandler(() => HasIndividuellerFoerderplan, value); }
			remove { Events.RemoveHandler(() => HasIndividuellerFoerderplan, value); }
		}
		private bool? hasIndividuellerFoerderplan;


		/// <summary>Der Punkt "Sonstiges" des Schülerbogens.</summary>
		[ColumnMember(200, DisplayName = "Schülerbogen Sonstiges")]
		public virtual string SchuelerbogenSonstiges {
			get { return schuelerbogenSonstiges; }
			set { Set(() => SchuelerbogenSonstiges, ref schuelerbogenSonstiges, value); }
		}
		public virtual event EventHandler SchuelerbogenSonstigesChanged {
			add { Events.AddHandler(() => SchuelerbogenSonstiges, value); }
			remove { Events.RemoveHandler(() => SchuelerbogenSonstiges, value); }
		}
		private string schuelerbogenSonstiges;

        /// <summary>Die Schule, die als Stammschule angegeben ist.
        /// Ist abweichend von der in <see cref="StammschuleErmittelt"/>.</summary>
		[ColumnMember(200)]
		public virtual string Stammschule {
			get { return stammschule; }
			set { Set(() => Stammschule, ref stammschule, value); }
		}
		public virtual event EventHandler StammschuleChanged {
			add { Events.AddHandler(() => Stammschule, value); }
			remove { Events.RemoveHandler(() => Stammschule, value); }
		}
		private string stammschule;

		/// <summary>Der Zuzug von einem Ort.</summary>
		[ColumnMember(200, DisplayName = "Zuzug von")]
		public virtual string ZuzugVon {
			get { return zuzugVon; }
			set { Set(() => ZuzugVon, ref zuzugVon, value); }
		}
		public virtual event EventHandler ZuzugVonChanged {
			add { Events.AddHandler(() => ZuzugVon, value); }
			remove { Events.RemoveHandler(() => ZuzugVon, value); }
		}
		private string zuzugVon;

        /// <summary>Ist das Kinde Träger des Merkmals "Migrationshintergrund"?</summary>
		[ColumnMember]
		public virtual bool? Migrationshintergrund {
			get { return migrationshintergrund; }
			set { Set(() => Migrationshintergrund, ref migrationshintergrund, value); }
		}
		public virtual event EventHandler MigrationshintergrundChanged {
			add { Events.AddHandler(() => Migrationshintergrund, value); }
			remove { Events.RemoveHandler(() => Migrationshintergrund, value); }
		}
		private bool? migrationshintergrund;

        /// <summary>Der Kindergarten, in dem das Kind war.</summary>
		[ColumnMember(200)]
		public virtual string Kindergarten {
			get { return kindergarten; }
			set { Set(() => Kindergarten, ref kindergarten, value); }
		}
		public virtual event EventHandler KindergartenChanged {
			add { Events.AddHandler(() => Kindergarten, value); }
			remove { Events.RemoveHandler(() => Kindergarten, value); }
		}
		private string kindergarten;
        /// <summary>Wie lange ist das Kind im Kindergarten?</summary>
		[ColumnMember(30, DisplayName = "Kindergarten seit")]
		public virtual string KindergartenSeit {
			get { return kindergartenSeit; }
			set { Set(() => KindergartenSeit, ref kindergartenSeit, value); }
		}
		public virtual event EventHandler KindergartenSeitChanged {
			add { Events.AddHandler(() => KindergartenSeit, value); }
			remove { Events.RemoveHandler(() => KindergartenSeit, value); }
		}
		private string kindergartenSeit;

        /// <summary>Hat das Kind irgendeine Art der Integration durchlaufen? Wenn ja, hier eintragen.</summary>
		[ColumnMember(200)]
		public virtual string Integrationsart {
			get { return integrationsart; }
			set { Set(() => Integrationsart, ref integrationsart, value); }
		}
		public virtual event EventHandler IntegrationsartChanged {
			add { Events.AddHandler(() => Integrationsart, value); }
			remove { Events.RemoveHandler(() => Integrationsart, value); }
		}
		private string integrationsart;

		/// <summary>Die durch (Saarbrücken, Adresse und Ortsteil) ermittelte Stammschule (nur in Saarbrücken gefüllt).</summary>
		[PropertyMember(DisplayName = "Stammschule (ermittelt)")]
		public virtual string StammschuleErmittelt {
			get {
				// Only schools flagged IsSaarbruecken compute a value; elsewhere the result is
				// null. The lookup uses the street without house number, the house number and the
				// Ortsteil.
				if (Context.Schule.IsSaarbruecken != true) return null;
				return Context.Stammdaten.GetSchulbezirkByAdresse(this.Adresse.StrasseOhneHausnummer, this.Adresse.Hausnummer, this.Adresse.Ortsteil);
			}
		}
		/// <summary>
		/// Field-like event raised only by the address handlers in Init, since the value is
		/// computed on each read.
		/// </summary>
		public virtual event EventHandler StammschuleErmitteltChanged;

        [PropertyMember(IsBrowsable = false, IsVisible = false)]
        public virtual bool? HasAndereStammschule
        {
            get
            {
                // Null whenever the answer cannot be computed: not a Saarbrücken school, no
                // Schulnummer, or no district found for the address. Otherwise true when the
                // district's code differs from the school's Kürzel.
                if (Context.Schule.IsSaarbruecken == true)
                {
                    if (Context.Schule.Schulnummer != null)
                    {
                        var bez = Context.Stammdaten.GetSchulbezirkByAdresse(Adresse.StrasseOhneHausnummer,
                            Adresse.Hausnummer, Adresse.Ortsteil);
                        if (bez != null)
                        {
                            return bez != Context.Schule.Schulnummer.Kürzel;
                        }
                        else return null;
                    }
                    else return null;
                }
                else return null;
            }
        }

        /// <summary>
        /// Raised by the same Init handlers on street and Ortsteil as StammschuleErmitteltChanged.
        /// </summary>
        public virtual event EventHandler HasAndereStammschuleChanged;

		/// <summary>Das Ermittelte Datum der ersten Einschulung (Schuljahresbeginn, d.h. 1.8.)</summary>
		[PropertyMember(DisplayName = "Datum der Einschulung", IsVisible = false)]
		public virtual DateTime? DatumEinschulung {
			// Starts from the compulsory school year, adds one per deferment, subtracts one for
			// early enrollment, then asks BundeslandInfo for the start of that school year.
			// Example: birth in March of year Y gives Y+6; with both deferments set it becomes
			// Y+8.
			get {
				if (GetPflichtSchuljahr().HasValue) {
					int schuljahr = GetPflichtSchuljahr().Value;
					// Each deferment date that is set adds exactly one year, whatever the date
					// itself is.
					if (ErsteZurückstellung != null) schuljahr++;
					if (ZweiteZurückstellung != null) schuljahr++;

					// IsVorzeitig never returns null, so only a type "0" subtracts a year here.
					if (IsVorzeitig.HasValue) {
						if (IsVorzeitig.Value) {
							schuljahr--;
						}
					}

					return Context.BundeslandInfo.GetStartSchuljahr(schuljahr);
				} else {
					return null;
				}
			}
		}
		/// <summary>
		/// Raised by hand from Init's handlers for Geburtsdatum, both deferments and Schülertyp,
		/// the inputs of DatumEinschulung.
		/// </summary>
		public virtual event EventHandler DatumEinschulungChanged;

		/// <summary>
		/// Raised only from the Geburtsdatum handler, since birth date is the sole input of
		/// BeginnSchulpflicht.
		/// </summary>
		public virtual event EventHandler BeginnSchulpflichtChanged;

		/// <summary>Das Datum des ersten Tages der Pflichtschulzeit (Schuljahresbeginn,d.h. 1.8.).</summary>
		[PropertyMember(DisplayName = "Beginn der Schulpflicht", IsVisible = false)]
		public virtual DateTime? BeginnSchulpflicht {
			get {
				var r = GetPflichtSchuljahr();
				if (r == null) {
					return null;
				} else {
					// The start is fixed at 1 August of the compulsory year, whereas
					// DatumEinschulung asks BundeslandInfo.GetStartSchuljahr.
					return new DateTime(r.Value, 8, 1);
				}
			}
		}

		/// <summary>Das Schuljahr, in dem die Schulpflichtzeit beginnt.</summary>
		public virtual int? GetPflichtSchuljahr() {
			// The cutoff is 1 July: births from January through 1 July start in year of birth plus
			// 6, births from 2 July onward in year plus 7. Example: born 30 June of year Y gives
			// Y+6, born 2 July of Y gives Y+7. Null birth date gives null.
			if (Geburtsdatum == null) {
				return null;
			} else if (Geburtsdatum.Value.Month <= 6) {
				return Geburtsdatum.Value.Year + 6;
			} else if (Geburtsdatum.Value.Month == 7) {
				if (Geburtsdatum.Value.Day == 1) {
					return Geburtsdatum.Value.Year + 6;
				} else {
					return Geburtsdatum.Value.Year + 7;
				}
			} else {
				return Geburtsdatum.Value.Year + 7;
			}
		}

		[PropertyMember(IsVisible = false)]
		public virtual bool HasAdresse {
			get {
				// True when at least one of street, postal code or town holds non-whitespace text;
				// these are the three fields whose changes raise HasAdresseChanged.
				return !string.IsNullOrWhiteSpace(Adresse.Strasse) || !string.IsNullOrWhiteSpace(Adresse.PLZ) || !string.IsNullOrWhiteSpace(Adresse.Ort);
			}
		}
		public virtual event EventHandler HasAdresseChanged;

		[PropertyMember(IsVisible = false)]
		public virtual bool HasMutterOderVater {
			get {
				// Sonstige is not counted; only a father or a mother makes this true.
				return Vater != null || Mutter != null;
			}
		}
		public virtual event EventHandler HasMutterOderVaterChanged;


		/// <summary>
		/// Set only by LookupTelefon, which raises IsLookupInProgressChanged by hand on each
		/// change.
		/// </summary>
		[PropertyMember(IsVisible = false)]
		public virtual bool IsLookupInProgress {
			get;
			protected set;
		}

		public virtual event EventHandler IsLookupInProgressChanged;

		/// <summary>
		/// Raised after a local or phone-book match has been applied; the ungendered phone-book
		/// branch does not raise it.
		/// </summary>
		public virtual event EventHandler LookupSuccessful;

		/// <summary>
		/// Sucht die private Telefonnummer der Adresse im Telefonbuch und übernimmt Adresse und Eltern (neu oder vorhanden).
		/// </summary>
		public virtual void LookupTelefon(Action<ErzbPerson> setNewMutter, Action<ErzbPerson> setNewVater,
			Action<ErzbPerson> setExistingMutter, Action<ErzbPerson> setExistingVater) {
			// The four callbacks let the caller assign new and existing mothers and fathers. Apart
			// from Sonstige, which a local pupil match assigns directly, this path sets no
			// guardian itself.
			var telefonnummer = this.Adresse.TelefonPrivat;
			// Returns at once, without raising any event, when there is no private number or a
			// parent is already assigned, so existing parents are never replaced.
			if (string.IsNullOrWhiteSpace(telefonnummer) || this.Mutter != null || this.Vater != null) {
				return;
			}
			// The flag is raised before the external lookup and reset in finally, so it reads
			// false again even when Lookup or the processing throws.
			IsLookupInProgress = true;
			IsLookupInProgressChanged?.Invoke(this, EventArgs.Empty);
			try {
				var telefonbucheintrag = Telefonbucheintrag.Lookup(telefonnummer);
				// All local queries and creations in ProcessTelefonbucheintrag share this one
				// transaction, disposed when the using block ends.
				using (var tx = this.Context.BeginTransaction()) {
					ProcessTelefonbucheintrag(tx, telefonbucheintrag, setNewMutter, setNewVater, setExistingMutter, setExistingVater);
				}
			} finally {
				IsLookupInProgress = false;
				IsLookupInProgressChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void ProcessTelefonbucheintrag(ItemContextTransaction<BasisItemContext> tx, Telefonbucheintrag telefonbucheintrag, Action<ErzbPerson> setNewMutter, Action<ErzbPerson> setNewVater,
			Action<ErzbPerson> setExistingMutter, Action<ErzbPerson> setExistingVater) {

            // Local records take precedence: phone-book data is used only when
            // LookupLocalSuccessful finds nothing. With a null entry only the local search runs.
            if (telefonbucheintrag != null) {
                if (!LookupLocalSuccessful(tx, telefonbucheintrag, setExistingMutter, setExistingVater)) {

                    // Differing genders for the two names: the pupil's address is copied from the
                    // entry, then a mother or father is created per name by its gender, each with
                    // the entry's address. Example: Geschlecht m and Geschlecht2 w create a father
                    // from Name and Vorname and a mother from Name2 and Vorname2.
                    if (telefonbucheintrag.Geschlecht != telefonbucheintrag.Geschlecht2) {
                        this.Adresse.Assign(telefonbucheintrag);
				
                        // If only one name has a gender, say Geschlecht w and Geschlecht2 null,
                        // just one mother is created.
                        if (telefonbucheintrag.Geschlecht == Gender.w) {
                            var newMutter = (ErzbPerson)this.CreateMutter();
                            newMutter.Name = telefonbucheintrag.Name;
                            newMutter.Vorname = telefonbucheintrag.Vorname;
                            newMutter.Adresse.Assign(telefonbucheintrag);
                            setNewMutter(newMutter);
                        }
                        // A bit redundant code to have a guaranteed ordering of mutter first and vater second.
                        if (telefonbucheintrag.Geschlecht == Gender.m) {
                            var newVater = (ErzbPerson)this.CreateVater();
                            newVater.Name = telefonbucheintrag.Name;
                            newVater.Vorname = telefonbucheintrag.Vorname;
                            newVater.Adresse.Assign(telefonbucheintrag);
                            setNewVater(newVater);
                        }
                        if (telefonbucheintrag.Geschlecht2 == Gender.w && telefonbucheintrag.Geschlecht != Gender.w) {
                            var newMutter = (ErzbPerson)this.CreateMutter();
                            newMutter.Name = telefonbucheintrag.Name2;
                            newMutter.Vorname = telefonbucheintrag.Vorname2;
                            newMutter.Adresse.Assign(telefonbucheintrag);
                            setNewMutter(newMutter);
                        }
                        if (telefonbucheintrag.Geschlecht2 == Gender.m && telefonbucheintrag.Geschlecht != Gender.m) {
                            var newVater = (ErzbPerson)this.CreateVater();
                            newVater.Name = telefonbucheintrag.Name2;
                            newVater.Vorname = telefonbucheintrag.Vorname2;
                            newVater.Adresse.Assign(telefonbucheintrag);
                            setNewVater(newVater);
                        }
                        // LookupSuccessful fires only on this branch.
                        LookupSuccessful?.Invoke(this, EventArgs.Empty);
                    } else if (telefonbucheintrag.Geschlecht == telefonbucheintrag.Geschlecht2 && telefonbucheintrag.Geschlecht == null) {
                        var newMutter = (ErzbPerson)this.CreateMutter();
                        newMutter.Name = telefonbucheintrag.Name;
                        newMutter.Vorname = telefonbucheintrag.Vorname;
                        newMutter.Adresse.Assign(telefonbucheintrag);
                        setNewMutter(newMutter);
                    }
                }
            } else {
                LookupLocalSuccessful(tx, telefonbucheintrag, setExistingMutter, setExistingVater);
            }
		}

		/// <summary>
		/// Two local searches: first persons whose TelefonPrivat equals the pupil's string exactly,
		/// not digit-normalized as in TelefonEquals; then, if a phone-book entry exists, persons
		/// matching its name, street and town. The first search that finds a usable person ends the
		/// lookup.
		/// </summary>
		private bool LookupLocalSuccessful(ItemContextTransaction<BasisItemContext> tx, Telefonbucheintrag telefonbucheintrag, Action<ErzbPerson> setMutter, Action<ErzbPerson> setVater) {
	        var personenMitSelbigerTelefonnummer = tx.Query<Person>().Where(person => person.Adresse.TelefonPrivat == this.Adresse.TelefonPrivat).ToList();
	        bool r = LookupLocalSuccessFromList(personenMitSelbigerTelefonnummer, setMutter, setVater);
	        if (r) return true; // Else: search also by name & strasse
            if (telefonbucheintrag != null) {
	            // A match needs Name, Strasse and Ort all equal to the entry's Name, Straße and
	            // Ort.
	            var personenMitSelberTelefonbucheintrag = tx.Query<Person>().Where(person =>
	                person.Name == telefonbucheintrag.Name && person.Adresse.Strasse == telefonbucheintrag.Straße && person.Adresse.Ort == telefonbucheintrag.Ort).ToList();
	            var s = LookupLocalSuccessFromList(personenMitSelberTelefonbucheintrag, setMutter, setVater);
	            if (s) return true;
	        }
            return false;
		}

        /// <summary>
        /// Preference order: another Schüler, then an ErzbPerson, then any other person. From
        /// another pupil, mother and father go through the callbacks while Sonstige is assigned
        /// directly, and the address comes from the mother, else the father.
        /// </summary>
        private bool LookupLocalSuccessFromList(IEnumerable<Person> personenMitThis, Action<ErzbPerson> setMutter, Action<ErzbPerson> setVater) {
            // Except removes this pupil, which the phone query can return because it carries the
            // searched number, so a record never matches itself.
            var personenMitThisExceptThis = personenMitThis.Except(new[] { this });
            var schüler = personenMitThisExceptThis.OfType<Schüler>().FirstOrDefault();
            if (schüler != null) {
                setMutter(schüler.Mutter);
                setVater(schüler.Vater);
                Sonstige = schüler.Sonstige;
                // Reads this.Mutter after the callbacks, so the address is copied only if a
                // callback actually assigned a mother, otherwise a father.
                if (this.Mutter != null) {
                    this.Adresse.Assign(Mutter.Adresse);
                } else if (this.Vater != null) {
                    this.Adresse.Assign(Vater.Adresse);
                }
                LookupSuccessful?.Invoke(this, EventArgs.Empty);
                return true;
            };

            var erzb = personenMitThisExceptThis.OfType<ErzbPerson>().FirstOrDefault();
            if (erzb != null) {
                // A person with Geschlecht neither m nor w gets no role, yet the address is still
                // copied and true is returned.
                if (erzb.Geschlecht == Gender.m) {
                    setVater(erzb);
                }
                if (erzb.Geschlecht == Gender.w) {
                    setMutter(erzb);
                }
                this.Adresse.Assign(erzb.Adresse);
                LookupSuccessful?.Invoke(this, EventArgs.Empty);
                return true;
            };

            var unknown = personenMitThisExceptThis.FirstOrDefault();
            if (unknown != null) {
                // Another Person type is not reused: a new ErzbPerson is created and filled by
                // Assign, and anything not m, including no gender, becomes a mother. The pupil's
                // address is not copied here.
                var erzb_ = this.Context.Create<ErzbPerson>();
                erzb_.Assign(unknown);
                if (erzb_.Geschlecht == Gender.m) {
                    setVater(erzb_);
                } else {
                    setMutter(erzb_);
                }
                LookupSuccessful?.Invoke(this, EventArgs.Empty);
                return true;
            };
            return false;
        }

	    /// <summary>
	    /// Two nulls are equal and one null never equals a string; otherwise only the digits are
	    /// compared. Example: "12 34" and "12-34" both reduce to "1234" and match, and an empty
	    /// string matches a string without digits.
	    /// </summary>
	    public static bool TelefonEquals(string tel1, string tel2) {
            if (tel1 == null && tel2 == null) return true;
            if (tel1  == null && tel2 != null ) return false;
            if (tel1 != null  && tel2 == null) return false;
	        return string.Equals(new string(tel1.Where(c => char.IsDigit(c)).ToArray()), 
	            new string(tel2.Where(c => char.IsDigit(c)).ToArray()));
	    }

		[PropertyMember(DisplayName = "Mutter Telefon", IsVisible = false)]
		public virtual string TelefonPrivatMutter {
			// Null without a mother; her own private number when not blank, else the pupil's
			// private number.
			get {
				if (this.Mutter != null) {
                    if (!string.IsNullOrWhiteSpace(this.Mutter.Adresse.TelefonPrivat)) {
                        return this.Mutter.Adresse.TelefonPrivat;
                    } else {
                        return this.Adresse.TelefonPrivat;
                    }
				} else return null;
			}
		}
		[PropertyMember(DisplayName = "Vater Telefon", IsVisible = false)]
		public virtual string TelefonPrivatVater {
			// Same rule for the father: his own private number when not blank, else the pupil's.
			get {
				if (this.Vater != null) {
					if (!string.IsNullOrWhiteSpace(Vater.Adresse.TelefonPrivat)) {
						return this.Vater.Adresse.TelefonPrivat;
					} else {
						return this.Adresse.TelefonPrivat;
					}
				} else return null;
			}
		}
        [PropertyMember(DisplayName = "Telefon")]
        public virtual string TelefonPrivatSchüler {
            // Falls back from the pupil's number to the mother's, then the father's; if all are
            // blank it returns the pupil's value as it is, which may be null, empty or whitespace.
            get {
				if (!string.IsNullOrWhiteSpace(this.Adresse.TelefonPrivat)) {
					return this.Adresse.TelefonPrivat;
				} else if (Mutter != null && !string.IsNullOrWhiteSpace(Mutter.Adresse.TelefonPrivat)) {
					return Mutter.Adresse.TelefonPrivat;
				} else if (Vater != null && !string.IsNullOrWhiteSpace(Vater.Adresse.TelefonPrivat)) {
					return Vater.Adresse.TelefonPrivat;
				} else {
					return this.Adresse.TelefonPrivat;
				}
            }
        }

		[PropertyMember]
		public virtual IAdresseKern AdresseErziehungsberechtigte {
			// First non-empty address of a guardian whose flag is exactly true, in order Mutter,
			// Vater, Sonstige. Never null, since the pupil's own address is the last fallback even
			// when empty.
			get {
				if (Mutter != null && Mutter.Adresse.GetIsEmpty() == false && IsMutterErziehungsberechtigt == true) {
					return Mutter.Adresse;
				} else if (Vater != null && Vater.Adresse.GetIsEmpty() == false && IsVaterErziehungsberechtigt == true) {
					return Vater.Adresse;
				} else if (Sonstige != null && Sonstige.Adresse.GetIsEmpty() == false && IsSonstigeErziehungsberechtigt == true) {
					return Sonstige.Adresse;
				} else {
					return this.Adresse;
				}
			}
		}

		[PropertyMember]
		public virtual IAdresseKern AdresseMutter {
			get {
				// Null unless IsMutterAnschreiben is true and a mother exists; then her address if
				// non-empty, else the pupil's.
				if (this.IsMutterAnschreiben == true) {
					if (Mutter == null) {
						return null;
					} else if (Mutter.Adresse.GetIsEmpty() == false) {
						return Mutter.Adresse;
					} else {
						return this.Adresse;
					}
				} else {
					return null;
				}
			}
		}

		[PropertyMember]
		public virtual IAdresseKern AdresseVater {
			get {
				// Same rule as AdresseMutter, driven by IsVaterAnschreiben.
				if (this.IsVaterAnschreiben == true) {
					if (Vater == null) {
						return null;
					} else if (Vater.Adresse.GetIsEmpty() == false) {
						return Vater.Adresse;
					} else {
						return this.Adresse;
					}
				} else {
					return null;
				}
			}
		}

		[PropertyMember]
		public virtual IAdresseKern AdresseSonstige {
			get {
				// Same rule, driven by IsSonstigeAnschreiben, which Init defaults to false, so by
				// default no address is returned for the other guardian.
				if (this.IsSonstigeAnschreiben == true) {
					if (Sonstige == null) {
						return null;
					} else if (Sonstige.Adresse.GetIsEmpty() == false) {
						return Sonstige.Adresse;
					} else if (Sonstige != null && Sonstige.Adresse.GetIsEmpty() == false) {
						return Sonstige.Adresse;
					} else {
						return this.Adresse;
					}
				} else {
					return null;
				}
			}
		}

		[PropertyMember]
		public virtual IAdresseKern AdresseSchüler {
			get {
				// Own address if non-empty, then the mother's, then the father's; Sonstige is not
				// consulted and the pupil's empty address is the last fallback.
				if ((this.Adresse.GetIsEmpty() == false)) {
					return this.Adresse;
				} else if (Mutter != null && Mutter.Adresse.GetIsEmpty() == false) {
					return Mutter.Adresse;
				} else if (Vater != null && Vater.Adresse.GetIsEmpty() == false) {
					return Vater.Adresse;
				} else {
					return Adresse;
				}
			}
		}


		/// <summary>
		/// nummern holds the labelled display strings and nummernOnly the raw numbers used for
		/// duplicate checks. A number whose digits equal an earlier one is skipped, so the first
		/// label wins.
		/// </summary>
		private void TelefonBuilder(List<string> nummern, List<string> nummernOnly, string telefonnummer, string suffix) {
			if (!string.IsNullOrWhiteSpace(telefonnummer) && !nummernOnly.Any(t => TelefonEquals(t, telefonnummer))) {
				nummern.Add(telefonnummer + " (" + suffix + ")");
				nummernOnly.Add(telefonnummer);
			}
		}

        /// <summary>
        /// Collects numbers in fixed order: pupil private and mobile, then private, business and
        /// mobile of Mutter, Vater and Sonstige, one per line. Example: a mother's private number
        /// with the same digits as the pupil's appears once, labelled Schüler.
        /// </summary>
        public override string Telefonnummern {
            get {
                var nummern = new List<string>();
                var nummernOnly = new List<string>();
				// On TargetInvocationException or NHibernate's LazyInitializationException the
				// collection stops and the numbers gathered so far are returned.
				try {
					TelefonBuilder(nummern, nummernOnly, this.Adresse.TelefonPrivat, "Schüler");
					TelefonBuilder(nummern, nummernOnly, this.Adresse.Mobiltelefon, "Schüler-Mobil");

					if (this.Mutter != null) {
						TelefonBuilder(nummern, nummernOnly, this.Mutter.Adresse.TelefonPrivat, "Mutter");
						TelefonBuilder(nummern, nummernOnly, this.Mutter.Adresse.TelefonGeschaeftlich, "Mutter-Büro");
						TelefonBuilder(nummern, nummernOnly, this.Mutter.Adresse.Mobiltelefon, "Mutter-Mobil");
					}

					if (this.Vater != null) {
						TelefonBuilder(nummern, nummernOnly, this.Vater.Adresse.TelefonPrivat, "Vater");
						TelefonBuilder(nummern, nummernOnly, this.Vater.Adresse.TelefonGeschaeftlich, "Vater-Büro");
						TelefonBuilder(nummern, nummernOnly, this.Vater.Adresse.Mobiltelefon, "Vater-Mobil");
					}

					if (this.Sonstige != null) {
						TelefonBuilder(nummern, nummernOnly, this.Sonstige.Adresse.TelefonPrivat, "Sonstige");
						TelefonBuilder(nummern, nummernOnly, this.Sonstige.Adresse.TelefonGeschaeftlich, "Sonstige-Büro");
						TelefonBuilder(nummern, nummernOnly, this.Sonstige.Adresse.Mobiltelefon, "Sonstige-Mobil");
					}
				} catch (TargetInvocationException) {
				} catch (Exception ex) when (ex.GetType().FullName == "NHibernate.LazyInitializationException") { }
                return string.Join("\n", nummern.ToArray());
            }
        }

		/// <summary>
		/// Appends a non-blank address followed by its role in parentheses.
		/// </summary>
		private void EmailBuilder(List<string> mails, string email, string suffix) {
			if (!string.IsNullOrWhiteSpace(email) && !mails.Any(m => m.ToLower() == email.ToLower())) {
				mails.Add(email + " (" + suffix + ")");
			}
		}
		/// <summary>
		/// Order: pupil, Mutter, Vater, Sonstige, joined with line breaks.
		/// </summary>
		public override string EMails {
            get {
                var mails = new List<string>();
				EmailBuilder(mails, this.Adresse.EMail, "Schüler");

				if (this.Mutter != null) {
					EmailBuilder(mails, Mutter.Adresse.EMail, "Mutter");
				}

				if (this.Vater != null) {
					EmailBuilder(mails, Vater.Adresse.EMail, "Vater");
				}

				if (this.Sonstige != null) {
					EmailBuilder(mails, Sonstige.Adresse.EMail, "Sonstige");
				}
                return string.Join("\n", mails.ToArray());
            }
        }

        /// <summary>
        /// Has side effects: when the base record is valid, blank rows are deleted before validity
        /// is read again. A school-career row is blank when Schuljahr, Schulbesuchsjahr and
        /// Parallelkennung are empty and its level is Primarstufe; a previous school when Bis, Von
        /// and Schule are empty. The returned value is base.IsValid evaluated after these
        /// deletions.
        /// </summary>
        public override bool IsValid {
			get {
				var r = base.IsValid;
				if (r) {
					// Iterates a ToList copy because rows are deleted inside the loop.
					foreach (var sl in Schullaufbahns.ToList()) {
						if (sl.Schuljahr == null) {
							if (sl.Schulbesuchsjahr == null && string.IsNullOrWhiteSpace(sl.Parallelkennung)) {
								if (sl.Klassenstufe.Typ == KlassenstufenTyp.Primarstufe) {
									sl.Delete();
								}
							}
						}
					}
					// A previous school with a Bis date is always kept, even if Von and Schule are
					// empty.
					foreach (var bs in BisherigeSchulen.ToList()) {
						if (bs.Bis == null) {
							if (bs.Von == null && string.IsNullOrWhiteSpace(bs.Schule)) {
								bs.Delete();
							}
						}
					}
				}
				return base.IsValid;
			}
		}

		/// <summary>Liefert die Schülerbewegung für das angegebene Schuljahr.
		/// Es wird eine neue Schülerbewegung angelegt, wenn noch keine existiert.</summary>
        public virtual SchülerBewegung EnsureBewegung(int schuljahr) {
            // Returns the existing movement for the year. Otherwise it derives one from the latest
            // movement through CreateBewegung, or, when the pupil has none, creates a bare
            // movement with the year and this pupil set.
            var r = schülerBewegungen.FirstOrDefault(bew => bew.Schuljahr == schuljahr);
            if (r == null) {
                var forkable = this.FindLatestBewegung();
                if (forkable != null) {
                    r = (SchülerBewegung)forkable.CreateBewegung(schuljahr);
                } else {
				    r = Context.Create<SchülerBewegung>();
				    r.Schuljahr = schuljahr;
                    r.Schüler = this;
                }
            }
            return r;
        }

        /// <summary>Prüft, ob der Schüler zurückkehren kann, also nicht mehr abgemeldet oder überwiesen ist.</summary>
        public virtual bool CanRückkehren() {
             // Decides from the latest movement: none gives false; one in the current school year
             // gives true only when IsAbgang holds; an older one at primary level gives true;
             // otherwise elapsed years plus the level value must stay below 5. Example: 2 years
             // back at a level with Wert 2 gives 4, so true; Wert 3 gives 5, so false.
             var bewegung = (SchülerBewegung)this.FindLatestBewegung();
             if (bewegung == null) {
                 return false;
             } else if (bewegung.Schuljahr == Context.Schule.LaufendesSchuljahr && IsAbgang) {
                return true;
             } else if (bewegung.Schuljahr == Context.Schule.LaufendesSchuljahr) {
                 return false;
             } else if (bewegung.Klassenstufe.Typ == KlassenstufenTyp.Primarstufe) {
                return true;
             } else if (((Context.Schule.LaufendesSchuljahr - bewegung.Schuljahr) + bewegung.Klassenstufe.Wert) < 5) {
                 return true;
             } else {
                 return false;
             }
        }

        [ColumnMember(DisplayName = "Impfnachw. Datum (Masern)")]
		public virtual DateTime? MasernImpfnachweisDatum {
			get { return masernImpfnachweisDatum; }
			set { Set(() => MasernImpfnachweisDatum, ref masernImpfnachweisDatum, value); }
		}
		public virtual event EventHandler MasernImpfnachweisDatumChanged {
			add { Events.AddHandler(() => MasernImpfnachweisDatum, value); }
			remove { Events.RemoveHandler(() => MasernImpfnachweisDatum, value); }
		}
		private DateTime? masernImpfnachweisDatum;

		/// <summary><see cref="MasernImpfnachweisDatum"/>.</summary>
		public virtual event EventHandler HasMasernImpfnachweisChanged;

		/// <summary>
		/// Flag indicating whether there is a valid Masern-Impfnachweis date.
		/// </summary>
		[PropertyMember(DisplayName = "Impfnachweis (Masern)")]
		public virtual bool HasMasernImpfnachweis {
			// Only the date counts; MasernImpfausweis and the other flags do not affect this
			// value.
			get { return masernImpfnachweisDatum != null; }
		}

		/// <summary>
		/// Hat der Schüler den Masern- bzw. Impfschutz nachgewiesen?
		/// </summary>
		[PropertyMember(DisplayName = "Nachweis Masern-Schutz oder -Impfschutz-Befreiung")]
		public virtual bool MasernNachweisSchutz {
			// True if the vaccination date is set or any of MasernBescheinigungBehoerde,
			// MasernImmunitaet, MasernImmunitaetBehoerde or MasernKontraindikation is exactly
			// true. MasernImpfausweis, MasernAnlageUntersuchungsheft and
			// MasernAerztlicheBescheinigung are not part of this test, and null flags count as
			// false.
			get { return HasMasernImpfnachweis || MasernBescheinigungBehoerde == true || MasernImmunitaet == true || MasernImmunitaetBehoerde == true || MasernKontraindikation == true; }
		}

		[ColumnMember(DisplayName = "Impfausweis (Masern)")]
		public virtual bool? MasernImpfausweis {
			get { return masernImpfausweis; }
			set { Set(() => MasernImpfausweis, ref masernImpfausweis, value); }
		}
		public virtual event EventHandler MasernImpfausweisChanged {
			add { Events.AddHandler(() => MasernImpfausweis, value); }
			remove { Events.RemoveHandler(() => MasernImpfausweis, value); }
		}
		private bool? masernImpfausweis;

		[ColumnMember(DisplayName = "Untersuchungsheft (Masern)")]
		public virtual bool? MasernAnlageUntersuchungsheft {
			get { return masernAnlageUntersuchungsheft; }
			set { Set(() => MasernAnlageUntersuchungsheft, ref masernAnlageUntersuchungsheft, value); }
		}
		public virtual event EventHandler MasernAnlageUntersuchungsheftChanged {
			add { Events.AddHandler(() => MasernAnlageUntersuchungsheft, value); }
			remove { Events.RemoveHandler(() => MasernAnlageUntersuchungsheft, value); }
		}
		private bool? masernAnlageUntersuchungsheft;

		[ColumnMember(DisplayName = "Impfnachw. ärztl. Bescheinigung (Masern)")]
		public virtual bool? MasernAerztlicheBescheinigung {
			get { return masernAerztlicheBescheinigung; }
			set { Set(() => MasernAerztlicheBescheinigung, ref masernAerztlicheBescheinigung, value); }
		}
		public virtual event EventHandler MasernAerztlicheBescheinigungChanged {
			add { Events.AddHandler(() => MasernAerztlicheBescheinigung, value); }
			remove { Events.RemoveHandler(() => MasernAerztlicheBescheinigung, value); }
		}
		private bool? masernAerztlicheBescheinigung;

		[ColumnMember(DisplayName = "Impfnachw. behördl. Bescheinigung (Masern)")]
		public virtual bool? MasernBescheinigungBehoerde {
			get { return masernBescheinigungBehoerde; }
			set { Set(() => MasernBescheinigungBehoerde, ref masernBescheinigungBehoerde, value); }
		}
		public virtual event EventHandler MasernBescheinigungBehoerdeChanged {
			add { Events.AddHandler(() => MasernBescheinigungBehoerde, value); }
			remove { Events.RemoveHandler(() => MasernBescheinigungBehoerde, value); }
		}
		private bool? masernBescheinigungBehoerde;

		[ColumnMember(DisplayName = "Immun. ärztl. Bescheinigung (Masern)")]
		public virtual bool? MasernImmunitaet {
			get { return masernImmunitaet; }
			set { Set(() => MasernImmunitaet, ref masernImmunitaet, value); }
		}
		public virtual event EventHandler MasernImmunitaetChanged {
			add { Events.AddHandler(() => MasernImmunitaet, value); }
			remove { Events.RemoveHandler(() => MasernImmunitaet, value); }
		}
		private bool? masernImmunitaet;

		[ColumnMember(DisplayName = "Kontraindikation (Masern)")]
		public virtual bool? MasernKontraindikation {
			get { return masernKontraindikation; }
			set { Set(() => MasernKontraindikation, ref masernKontraindikation, value); }
		}
		public virtual event EventHandler MasernKontraindikationChanged {
			add { Events.AddHandler(() => MasernKontraindikation, value); }
			remove { Events.RemoveHandler(() => MasernKontraindikation, value); }
		}
		private bool? masernKontraindikation;

		[ColumnMember(DisplayName = "Immun. behördl. Bescheinigung (Masern)")]
		public virtual bool? MasernImmunitaetBehoerde {
			get { return masernImmunitaetBehoerde; }
			set { Set(() => MasernImmunitaetBehoerde, ref masernImmunitaetBehoerde, value); }
		}
		public virtual event EventHandler MasernImmunitaetBehoerdeChanged {
			add { Events.AddHandler(() => MasernImmunitaetBehoerde, value); }
			remove { Events.RemoveHandler(() => MasernImmunitaetBehoerde, value); }
		}
		private bool? masernImmunitaetBehoerde;

		[ColumnMember(DisplayName = "kein Nachweis (Masern)")]
		public virtual bool? MasernKeinNachweis {
			get { return masernKeinNachweis; }
			set { Set(() => MasernKeinNachweis, ref masernKeinNachweis, value); }
		}
		public virtual event EventHandler MasernKeinNachweisChanged {
			add { Events.AddHandler(() => MasernKeinNachweis, value); }
			remove { Events.RemoveHandler(() => MasernKeinNachweis, value); }
		}
		private bool? masernKeinNachweis;

		[ColumnMember(DisplayName = "Nachweis nicht eindeutig (Masern)")]
		public virtual bool? MasernNachweisUnklar {
			get { return masernNachweisUnklar; }
			set { Set(() => MasernNachweisUnklar, ref masernNachweisUnklar, value); }
		}
		public virtual event EventHandler MasernNachweisUnklarChanged {
			add { Events.AddHandler(() => MasernNachweisUnklar, value); }
			remove { Events.RemoveHandler(() => MasernNachweisUnklar, value); }
		}
		private bool? masernNachweisUnklar;

		[ColumnMember(DisplayName = "Impfschutz später (Masern)")]
		public virtual bool? MasernImpfschutzSpaeter {
			get { return masernImpfschutzSpaeter; }
			set { Set(() => MasernImpfschutzSpaeter, ref masernImpfschutzSpaeter, value); }
		}
		public virtual event EventHandler MasernImpfschutzSpaeterChanged {
			add { Events.AddHandler(() => MasernImpfschutzSpaeter, value); }
			remove { Events.RemoveHandler(() => MasernImpfschutzSpaeter, value); }
		}
		private bool? masernImpfschutzSpaeter;

		[ColumnMember(DisplayName = "Meldedatum (Masern)")]
		public virtual DateTime? MasernMeldungDatum {
			get { return masernMeldungDatum; }
			set { Set(() => MasernMeldungDatum, ref masernMeldungDatum, value); }
		}
		public virtual event EventHandler MasernMeldungDatumChanged {
			add { Events.AddHandler(() => MasernMeldungDatum, value); }
			remove { Events.RemoveHandler(() => MasernMeldungDatum, value); }
		}
		private DateTime? masernMeldungDatum;

		[ColumnMember(DisplayName = "Kommentar (Masern)")]
		public virtual string MasernKommentar {
			get { return masernKommentar; }
			set { Set(() => MasernKommentar, ref masernKommentar, value); }
		}
		public virtual event EventHandler MasernKommentarChanged {
			add { Events.AddHandler(() => MasernKommentar, value); }
			remove { Events.RemoveHandler(() => MasernKommentar, value); }
		}
		private string masernKommentar;

		[ConvertedColumnMember(typeof(MahlzeitenTeilnahmeConverter))]
        public virtual MahlzeitenTeilnahmeEnum? MahlzeitenTeilnahme {
			get { return mahlzeitenTeilnahme; }
			set { Set(() => MahlzeitenTeilnahme, ref mahlzeitenTeilnahme, value); }
        }
        public virtual event EventHandler MahlzeitenTeilnahmeChanged {
			add { Events.AddHandler(() => MahlzeitenTeilnahme, value); }
			remove { Events.RemoveHandler(() => MahlzeitenTeilnahme, value); }
        }
        private MahlzeitenTeilnahmeEnum? mahlzeitenTeilnahme;

        [ConvertedColumnMember(typeof(MahlzeitenZahlungspflichtigerAuswahlConverter), ColumnName = "MahlzeitenZahlpflAuswahl")]
        public virtual MahlzeitenZahlungspflichtigerAuswahl? MahlzeitenZahlungspflichtigerAuswahl {
            get { return mahlzeitenZahlungspflichtigerAuswahl; }
            set { Set(() => MahlzeitenZahlungspflichtigerAuswahl, ref mahlzeitenZahlungspflichtigerAuswahl, value); }
        }
        public virtual event EventHandler MahlzeitenZahlungspflichtigerAuswahlChanged {
			add { Events.AddHandler(() => MahlzeitenZahlungspflichtigerAuswahl, value); }
			remove { Events.RemoveHandler(() => MahlzeitenZahlungspflichtigerAuswahl, value); }
        }
        private MahlzeitenZahlungspflichtigerAuswahl? mahlzeitenZahlungspflichtigerAuswahl;

        [ManyToOneMember("FK_MAHLZEITANDERE_ERZBPERSON", ColumnName = "MahlzeitenZahlpflAndere")]
        public virtual ErzbPerson MahlzeitenZahlungspflichtigerAnderer {
			get { return mahlzeitenZahlungspflichtigerAnderer; }
			set { Set(() => MahlzeitenZahlungspflichtigerAnderer, ref mahlzeitenZahlungspflichtigerAnderer, value); }
        }
        public virtual event EventHandler MahlzeitenZahlungspflichtigerAndererChanged {
			add { Events.AddHandler(() => MahlzeitenZahlungspflichtigerAnderer, value); }
			remove { Events.RemoveHandler(() => MahlzeitenZahlungspflichtigerAnderer, value); }
        }
        private ErzbPerson mahlzeitenZahlungspflichtigerAnderer;

        [PropertyMember]
        public virtual ErzbPerson MahlzeitenZahlungspflichtigerAndererSafe {
            get {
                // Never returns null: on first read without a stored person it creates one and
                // writes the backing field directly, bypassing Set, so
                // MahlzeitenZahlungspflichtigerAndererChanged is not raised;
                // MahlzeitenZahlungspflichtigerAndererCreated is raised through InvokeSafe
                // instead. Reading this property therefore changes the record.
                if (mahlzeitenZahlungspflichtigerAnderer == null) {
                    mahlzeitenZahlungspflichtigerAnderer = Context.Create<ErzbPerson>();
                    MahlzeitenZahlungspflichtigerAndererCreated.InvokeSafe(this);
                }
                return mahlzeitenZahlungspflichtigerAnderer;
            }
        }
        public virtual event EventHandler MahlzeitenZahlungspflichtigerAndererCreated;

        /// <summary>Die Bezeichnung des Vertragsgegenstandes für die Mahlzeiten.</summary>
        [ColumnMember(50, IsVisible = false)]
		public virtual string MahlzeitenVertragsgegenstand {
			get { return mahlzeitenVertragsgegenstand; }
			set { Set(() => MahlzeitenVertragsgegenstand, ref mahlzeitenVertragsgegenstand, value); }
		}
		public virtual event EventHandler MahlzeitenVertragsgegenstandChanged {
			add { Events.AddHandler(() => MahlzeitenVertragsgegenstand, value); }
			remove { Events.RemoveHandler(() => MahlzeitenVertragsgegenstand, value); }
		}
		private string mahlzeitenVertragsgegenstand;

        [OneToManyMember("FK_MAHLZEITENZUSCHUSS_SCHUELER")]
        public virtual ItemCollection<Mahlzeitenzuschuss> Mahlzeitenzuschüsse {
            get { return mahlzeitenzuschüsse; }
        }
        /// <summary>
        /// Delete iterates this backing field and the one for meal issues directly.
        /// </summary>
        private ItemCollection<Mahlzeitenzuschuss> mahlzeitenzuschüsse = new ItemCollection<Mahlzeitenzuschuss>();

        [OneToManyMember("FK_MAHLZEITENAUSGABE_SCHUELER")]
        public virtual ItemCollection<Mahlzeitenausgabe> Mahlzeitenausgaben {
            get { return mahlzeitenausgaben; }
        }
        private ItemCollection<Mahlzeitenausgabe> mahlzeitenausgaben = new ItemCollection<Mahlzeitenausgabe>();

        [PropertyMember]
        public virtual ErzbPerson MahlzeitenZahlungspflichtiger {
            get {
                // Maps the selection to a person by reading backing fields. No selection or an
                // unknown enum value gives null, as does a choice whose person is unset; Andere
                // uses the stored field without creating one, unlike
                // MahlzeitenZahlungspflichtigerAndererSafe.
                if (this.mahlzeitenZahlungspflichtigerAuswahl == null) return null;
                switch (this.mahlzeitenZahlungspflichtigerAuswahl.Value) {
                    case RenriNex.ValreRix.Basismodul.MahlzeitenZahlungspflichtigerAuswahl.Mutter: return this.mutter;
                    case RenriNex.ValreRix.Basismodul.MahlzeitenZahlungspflichtigerAuswahl.Vater: return this.vater;
                    case RenriNex.ValreRix.Basismodul.MahlzeitenZahlungspflichtigerAuswahl.Sonstige: return this.sonstige;
                    case RenriNex.ValreRix.Basismodul.MahlzeitenZahlungspflichtigerAuswahl.Andere: return this.mahlzeitenZahlungspflichtigerAnderer;
                    default: return null;
                }
            }
        }

        [PropertyMember]
        public virtual Schüler Mahlzeiten {
            get { return this; }
        }

        /// <summary>
        /// No setting or Nie gives false. Immer excludes only periods whose Taggleich is true and
        /// whose Start falls on Saturday or Sunday; any other setting also excludes Friday. Periods
        /// with Taggleich false give true whatever weekdays they cover. Example: a same-day period
        /// on a Friday is true for Immer, false for the other non-Nie settings.
        /// </summary>
        public virtual bool MahlzeitenNimmtTeilInZeitraum(Zeitraum zeitraum) {
            if (mahlzeitenTeilnahme == null) return false;
            if (this.mahlzeitenTeilnahme == MahlzeitenTeilnahmeEnum.Nie) return false;
            if (this.mahlzeitenTeilnahme == MahlzeitenTeilnahmeEnum.Immer) {
                if (zeitraum.Taggleich) {
                    if (zeitraum.Start.DayOfWeek == DayOfWeek.Saturday || zeitraum.Start.DayOfWeek == DayOfWeek.Sunday) return false;
                }
                return true;
            } else {
                if (zeitraum.Taggleich) {
                    if (zeitraum.Start.DayOfWeek == DayOfWeek.Saturday || zeitraum.Start.DayOfWeek == DayOfWeek.Sunday || zeitraum.Start.DayOfWeek == DayOfWeek.Friday) return false;
                }
                return true;
            }
        }
    } // class Schüler
} // namespace
