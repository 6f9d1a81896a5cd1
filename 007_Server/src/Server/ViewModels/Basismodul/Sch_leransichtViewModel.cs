/*
 * Builds the screen model for one pupil record: address editing with lookup-driven suggestions,
 * mother, father and other guardians, insurer, doctor and next school, school-career dates and
 * journal entries. Most child models are created lazily through Store.GetConst and then reused, so
 * Telefonbuchsuche gets the same Mutter and Vater lookup instances that CommandVaterMutterTauschen
 * swaps. The constructor links the pupil's HasMutterOderVater and HasAdresse to change
 * notifications for the computed Visibility properties. It also adds a lost-focus handler on the
 * house number that fills blank address fields from the address database. NotifySave hides the
 * new-record section once the record is saved.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using RenriNex.Bind;
using RenriNex.Display;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
	public class SchüleransichtViewModel : PersonViewModel, ISaveAware
	{
		private readonly Schüler schüler;
		private readonly IAdressdatenbank adressdatenbank;
		private readonly ViewModelMode mode;
		private readonly FileSystemService fileSystemService;

		public SchüleransichtViewModel(ViewModel owner, Schüler schüler, ViewModelMode mode)
			: base(owner, schüler)
		{
			this.schüler = schüler;
			this.mode = mode;
			this.fileSystemService = Resolve<FileSystemService>();

			// The address database comes from the pupil's own context, and only the house-number
			// handler below uses it.
			adressdatenbank = schüler.Context.Stammdaten;

			VisibilityNeu = mode == ViewModelMode.Neu ? Visibility.Visible : Visibility.Collapsed;

			Ort = new OrtLookupModel(this, schüler);
			Ortsteil = new OrtsteilLookupModel(this, schüler);
			StrasseOhneHausnummer = new StrasseOhneHausnummerLookupModel(this, schüler);

			Hausnummer = new StringTextBoxModel(this);
			// The house number can be edited only with Update access; any other access level makes
			// it read-only.
			Hausnummer.IsReadOnly = !(Resolve<ViewModelProperties>().Access == ViewModelAccess.Update);
			Hausnummer.BindValue()
				.ToSource(schüler, x => x.Adresse.Hausnummer);
			// Suggestions only fill fields that are still blank, so nothing the user has already
			// typed is overwritten.
			Hausnummer.LostFocus += (sender, e) =>
				{
					Delay(() =>
						{
							// A suggestion is used only when the street maps to exactly one
							// district. If it maps to two, nothing is filled. The fixed town name
							// is written only in that single-match case, and only when Ort is
							// blank.
							var bekannteOrteFürVorschlag = adressdatenbank.GetOrtsteileByStrasse(schüler.Adresse.StrasseOhneHausnummer);
							if (bekannteOrteFürVorschlag.Count() == 1)
							{
								if (string.IsNullOrEmpty(schüler.Adresse.Ortsteil))
								{
									schüler.Adresse.Ortsteil = bekannteOrteFürVorschlag.First();
								}

								if (string.IsNullOrEmpty(schüler.Adresse.Ort))
								{
									schüler.Adresse.Ort = "Pridelor";
								}
							}

							// This lookup takes street, house number and Ortsteil, which may have
							// just been filled above. Running the district step first lets the
							// postcode lookup use it. Again, a postcode is written only on exactly
							// one match and only when PLZ is empty.
							var bekannteOrtsteileFürVorschlag =
								adressdatenbank.GetPlzsByStrasseAndHausnummerAndOrtsteil(schüler.Adresse.StrasseOhneHausnummer,
																						 schüler.Adresse.Hausnummer, schüler.Adresse.Ortsteil);
							if (bekannteOrtsteileFürVorschlag.Count() == 1)
							{
								if (string.IsNullOrEmpty(schüler.Adresse.PLZ))
								{
									schüler.Adresse.PLZ = bekannteOrtsteileFürVorschlag.First();
								}
							}
						});
				};

			// Both Visibility getters are computed from the entity and not stored, so these
			// bindings re-raise their change notifications whenever the flags they read change.
			this.BindAction(() => RaisePropertyChanged(() => VisibilityVaterMutterTauschen))
				.ToSource(schüler, x => x.HasMutterOderVater);

			this.BindAction(() => RaisePropertyChanged(() => VisibilityAdresse))
				.ToSource(schüler, x => x.HasAdresse);

		}

		#region ISaveAware Members

		public void NotifySave()
		{
			VisibilityNeu = Visibility.Collapsed;
		}

		#endregion

		#region Journal

		public Visibility VisibilityJournal
		{
			// The journal is shown only when the mode equals the enum's default value; every other
			// mode collapses it.
			get { return mode != default(ViewModelMode) ? Visibility.Collapsed : Visibility.Visible; }
		}

		public ICommand CommandAddTextnotiz
		{
			get
			{
				// The note is created and added to the journal before the dialog opens. A result
				// other than true (false or null) deletes it again, so a cancelled dialog leaves
				// no empty note behind.
				return Store.GetCommand(() => CommandAddTextnotiz, () =>
					{
						var textNotiz = schüler.Context.Create<Textnotiz>();
						textNotiz.CreationTime = DateTime.Now;
						schüler.Journaleinträge.Add(textNotiz);

						var dm = new TextnotizDialogModel(this);
						dm.Text = textNotiz.Text;
						var result = Resolve<IDialogService>().ShowDialog(dm);
						if (result == true)
						{
							textNotiz.Text = dm.Text;
						}
						else
						{
							textNotiz.Delete();
						}
					});
			}
		}

		public ICommand CommandSchülerJournalansicht
		{
			get
			{
				return Store.GetCommand(() => CommandSchülerJournalansicht,
										() => NavigationContext.BrowseTo<SchülerJournalansichtViewModel>(new ItemReferenceArgs(schüler)));
			}
		}

		#endregion

		#region Ort

		public OrtLookupModel Ort { get; private set; }

		#endregion

		#region Ortsteil

		public OrtsteilLookupModel Ortsteil { get; private set; }

		#endregion

		#region StrasseOhneHausnummer

		public StrasseOhneHausnummerLookupModel StrasseOhneHausnummer { get; private set; }

		#endregion

		#region Hausnummer

		public StringTextBoxModel Hausnummer { get; private set; }

		#endregion

		#region Telefonbuchsuche

		public TelefonbuchsucheViewModel Telefonbuchsuche
		{
			get
			{
				// The Mutter and Vater getters are read here, so phone-lookup results land in the
				// same cached lookups the rest of the view uses. The callback attaches
				// TelefonTextBoxWatcher to the phone box with the pupil's address.
				return Store.GetConst(() => Telefonbuchsuche,
									  () => new TelefonbuchsucheViewModel(this, schüler, Mutter, Vater, textBox =>
																										{
																											TelefonTextBoxWatcher.WatchTelefon(textBox, this, schüler.Adresse);
																										}));
			}
		}

		#endregion

		#region Mutter

		public ErzbPersonLookupModel Mutter
		{
			get {
				// The lookup is bound to the mother entity and her four flag properties. The
				// trailing true is passed for Mutter and Vater but not for Sonstige.
				return Store.GetConst(
					() => Mutter,
					() => new ErzbPersonLookupModel(
						this,
						schüler,
						x => x.Mutter,
						x => x.IsMutterErziehungsberechtigt,
						x => x.IsMutterAnschreiben,
						x => x.HatMutterAufenthaltsbestimmungsrecht,
						x => x.IsMutterZahlungspflichtig,
						true)
					);
			}
		}

		#endregion

		#region Vater

		public ErzbPersonLookupModel Vater
		{
			get
			{
				return Store.GetConst(
					() => Vater,
					() => new ErzbPersonLookupModel(
						this,
						schüler,
						x => x.Vater,
						x => x.IsVaterErziehungsberechtigt,
						x => x.IsVaterAnschreiben,
						x => x.HatVaterAufenthaltsbestimmungsrecht,
						x => x.IsVaterZahlungspflichtig,
						true)
					);
			}
		}

		#endregion

		#region Sonstige

		public ErzbPersonLookupModel Sonstige
		{
			get
			{
				return Store.GetConst(
					() => Sonstige,
					() => new ErzbPersonLookupModel(
						this,
						schüler,
						x => x.Sonstige,
						x => x.IsSonstigeErziehungsberechtigt,
						x => x.IsSonstigeAnschreiben,
						x => x.HatSonstigeAufenthaltsbestimmungsrecht,
						x => x.IsSonstigeZahlungspflichtig
						)
					);
			}
		}

		#endregion

		#region VaterMutterTauschen

		public ICommand CommandVaterMutterTauschen
		{
			get
			{
				// The current Vater entity is marked male and the Mutter entity female before
				// Mutter.Swap(Vater) exchanges the two lookups. Either step is skipped if that
				// parent is null.
				return Store.GetCommand(() => CommandVaterMutterTauschen, () =>
				{
					if (schüler.Vater != null) { schüler.Vater.Geschlecht = Gender.Männlich; }
					if (schüler.Mutter != null) { schüler.Mutter.Geschlecht = Gender.Weiblich; }
					Mutter.Swap(Vater);
				});
			}
		}

		public Visibility VisibilityVaterMutterTauschen
		{
			get { return schüler.HasMutterOderVater ? Visibility.Visible : Visibility.Collapsed; }
		}

		#endregion

		#region Neu

		public Visibility VisibilityNeu
		{
			get { return Store.Get(() => VisibilityNeu); }
			set { Store.Set(() => VisibilityNeu, value); }
		}

		public Visibility GeschlechtVisibility
		{
			get { return Visibility.Visible; }
		}

		public object Detail
		{
			get { return null; }
		}

		#endregion

		#region Adresse

		public Visibility VisibilityAdresse
		{
			get { return schüler.HasAdresse ? Visibility.Visible : Visibility.Collapsed; }
		}

		public ICommand CommandAdresseVonVater
		{
			get
			{
				// Copies the father's address into the mother's address, and only when both
				// parents exist; otherwise nothing happens.
				return Store.GetCommand(() => CommandAdresseVonVater, () =>
				{
					if (schüler.Vater != null && schüler.Mutter != null)
					{
						schüler.Mutter.Adresse.Assign(schüler.Vater.Adresse);
					}
				});
			}
		}

		public ICommand CommandAdresseVonKind
		{
			get
			{
				// Copies the pupil's address into the mother's, if a mother exists.
				return Store.GetCommand(() => CommandAdresseVonKind, () =>
				{
					if (schüler.Mutter != null) { schüler.Mutter.Adresse.Assign(schüler.Adresse); }
				});
			}
		}

		public ICommand CommandAdresseVonMutter
		{
			get
			{
				return Store.GetCommand(() => CommandAdresseVonMutter, () =>
				{
					// Copies the mother's address into the father's, and only when both parents
					// exist.
					if (schüler.Vater != null && schüler.Mutter != null) { schüler.Vater.Adresse.Assign(schüler.Mutter.Adresse); }
				});
			}
		}

		public ICommand CommandAdresseVonKindMutter
		{
			get
			{
				return Store.GetCommand(() => CommandAdresseVonKindMutter, () =>
				{
					// Copies the pupil's address into the father's, if a father exists.
					if (schüler.Vater != null) { schüler.Vater.Adresse.Assign(schüler.Adresse); }
				});
			}
		}

		public ICommand CommandAdresseVonMutterAnKind
		{
			get
			{
				return Store.GetCommand(() => CommandAdresseVonMutterAnKind, () =>
				{
					// These last two commands copy in the other direction, from a parent into the
					// pupil's own address.
					if (schüler.Mutter != null) { schüler.Adresse.Assign(schüler.Mutter.Adresse); }
				});
			}
		}

		public ICommand CommandAdresseVonVaterAnKind
		{
			get {
				return Store.GetCommand(() => CommandAdresseVonVaterAnKind, () =>
				{
					if (schüler.Vater != null) { schüler.Adresse.Assign(schüler.Vater.Adresse); }
				});
			}
		}

		#endregion

		#region Krankenkasse

		public InstitutionLookupModel Krankenkasse
		{
			get
			{
				// The lookup is created on first access and bound to the pupil's Krankenkasse
				// reference; Arzt and WeiterfuehrendeSchule follow the same pattern.
				return Store.GetConst(() => Krankenkasse,
									  () => new InstitutionLookupModel<Schüler>(this, schüler,
																				x => x.Krankenkasse)
					);
			}
		}

		#endregion

		#region Arztpraxis

		public InstitutionLookupModel Arzt
		{
			get
			{
				return Store.GetConst(() => Arzt, () => new InstitutionLookupModel<Schüler>(this, schüler, x => x.Arzt));
			}
		}

		#endregion

		#region Weiterführende Schule

		public InstitutionLookupModel WeiterfuehrendeSchule
		{
			get
			{
				return Store.GetConst(() => WeiterfuehrendeSchule,
									  () => new InstitutionLookupModel<Schüler>(this, schüler, x => x.WeiterfuehrendeSchule)
					);
			}
		}

		#endregion

		#region DatumEinschulung

		public KorrekturViewModel<Schüler, DateTime?> BeginnSchulpflicht
		{
			get
			{
				// Each date is bound through three expressions: the value itself, its Korr
				// counterpart and its Manuell flag.
				return Store.GetConst(() => BeginnSchulpflicht,
									  () => new KorrekturViewModel<Schüler, DateTime?>(this, schüler, o => o.BeginnSchulpflicht,
																									  o => o.BeginnSchulpflichtKorr,
																									  o => o.BeginnSchulpflichtManuell));
			}
		}

		public KorrekturViewModel<Schüler, DateTime?> DatumEinschulung
		{
			get {
				return Store.GetConst(() => DatumEinschulung,
									  () => new KorrekturViewModel<Schüler, DateTime?>(this, schüler, o => o.DatumEinschulung,
																									  o => o.DatumEinschulungKorr,
																									  o => o.DatumEinschulungManuell));
			}
		}

		#endregion

		#region Journaleinträge

		public ViewModelCollection Journaleinträge
		{
			get
			{
				// Entries are ordered by CreationTime descending, so a note added by
				// CommandAddTextnotiz with DateTime.Now appears at the top.
				return Store.GetConst(() => Journaleinträge,
							 () => new ViewModelCollection(this, new ObservableView<Journaleintrag, Journaleintrag>(schüler.Journaleinträge,
									js => js.OrderByDescending(j => j.CreationTime))), null, true);
			}
		}

		#endregion
		#region BisherigeSchulen

		public ViewModelCollection BisherigeSchulen
		{
			get
			{
				return Store.GetConst(() => BisherigeSchulen,
							 () => new BisherigeSchulenViewModel(this, schüler.BisherigeSchulen), null, true);
			}
		}

		#endregion

		#region Schullaufbahns

		public SchullaufbahnsViewModel Schullaufbahns
		{
			get
			{
				return Store.GetConst(() => Schullaufbahns,
							 () => new SchullaufbahnsViewModel(this, schüler.Schullaufbahns), null, true);
			}
		}

		#endregion

		#region LLS

		public Visibility VisibilityLLSSchülerAufrufen
		{
			// The LLS action is offered only once the pupil has a SchülerId.
			get { return schüler.SchülerId.HasValue ? Visibility.Visible : Visibility.Collapsed; }
		}

		/// <summary>
		/// Gibt an, ob die Institution zur Stadt Pridelor gehört.
		/// </summary>
		public bool IsSaarbruecken { get { return schüler.Context.Schule.IsSaarbruecken == true; } }

		#endregion
	}
}
