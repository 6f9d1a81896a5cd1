/*
 * Presents one SchülerBewegung in the UI: a class control, navigation commands, commands that move
 * the pupil to a higher or lower class, a form picker and a link section gated by the user's ACL
 * flags. Most members are built by factory lambdas handed to Store.GetConst or Store.GetCommand,
 * while the Visibility getters read ViewModelMode and the movement on every call. Promoting and
 * demoting both change bewegung.Klasse and then append a new Schullaufbahn entry that copies
 * Schulbesuchsjahr from the pupil's entry with the highest Id. Demoting also sets or clears
 * NichtVersetzt from a dialog and can delete the current year's last entry first.
 */
using RenriNex.Bind;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System;
using System.Data;
using System.Linq;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	[ModelType(typeof(SchülerBewegung))]
	public class SchülerBewegungViewModel : PersonBewegungViewModel
	{
		private readonly SchülerBewegung bewegung;

		public SchülerBewegungViewModel(ViewModel owner, SchülerBewegung bewegung) : base(owner, bewegung)
		{
			this.bewegung = bewegung;

			// VisibilityZurKlassenansicht depends on bewegung.Klasse, so this binding raises its
			// change notification whenever Klasse changes on the movement.
			this.BindAction(
				() => RaisePropertyChanged(() => VisibilityZurKlassenansicht))
				.ToSource(bewegung, x => x.Klasse);
		}

		public SchülerBewegung Bewegung { get { return bewegung; } }
		public bool IsSaarbruecken
		{
			// Comparing with == true makes a null flag count as false.
			get { return bewegung.Context.Schule.IsSaarbruecken == true; }
		}
		public bool IsNeuerSchüler
		{
			get
			{
				return Store.GetConst(() => IsNeuerSchüler,
					() => Resolve<ViewModelMode>() == ViewModelMode.Neu);
			}
		}
		public ICommand CommandGoTo
		{
			get
			{
				return Store.GetCommand(() => CommandGoTo,
					() => NavigationContext.BrowseTo<SchülerBewegungansichtViewModel>(new ItemReferenceArgs(bewegung)));
			}
		}
		public CommonControlModel Klasse
		{
			get
			{
				// In Ansicht mode, read-only access gets a label and any other access gets an
				// editable combo box; in every other mode the factory returns null, so no class
				// control exists.
				return Store.GetConst(() => Klasse,
					() =>
					{
						if (Resolve<ViewModelMode>() == ViewModelMode.Ansicht)
						{
							if (Resolve<ViewModelProperties>().Access == ViewModelAccess.Lesezugriff)
							{
								var model = new LabelModel(this);
								// The source path becomes "Klasse.Bezeichnung"; building it with
								// nameof keeps both parts checked by the compiler.
								model.BindValue().ToSource(bewegung, nameof(bewegung.Klasse) + "." + nameof(bewegung.Klasse.Bezeichnung));
								return model;
							}
							else
							{
								return new KlasseComboBoxModel(this, bewegung);
							}
						}
						else
						{
							return null;
						}
					});
			}
		}
		public System.Windows.Visibility VisibilityKlasse
		{
			// Visible only when the page is in Ansicht mode and the movement is still running.
			get { return Resolve<ViewModelMode>() == ViewModelMode.Ansicht && bewegung.IsLaufendeBewegung ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; } 
		}
		public ICommand CommandZurKlassenansicht
		{
			get
			{
				return Store.GetCommand(() => CommandZurKlassenansicht,
					() =>
					{
						// With no class assigned, the command does nothing.
						if (bewegung.Klasse != null)
						{
							this.NavigationContext.BrowseTo<KlassenansichtViewModel>(new ItemReferenceArgs(bewegung.Klasse));
						}
					});
			}
		}
		public System.Windows.Visibility VisibilityZurKlassenansicht
		{
			get { return bewegung.Klasse == null ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible; }
		}
		public ICommand CommandKlasseneinteilung
		{
			get
			{
				return Store.GetCommand(() => CommandKlasseneinteilung,
					() =>
					{
						this.NavigationContext.BrowseTo<KlasseneinteilungWorkflow>(new KlassenstufePartitionArgs(bewegung.Klassenstufe));
					});
			}
		}
		public ICommand CommandHochstufen
		{
			get
			{
				return Store.GetCommand(() => CommandHochstufen,
					() =>
					{
						// The transaction is used only for the lookup of the next class; the
						// changes below are made on the movement and its context.
						using (var tx = bewegung.Context.BeginTransaction(IsolationLevel.ReadCommitted))
						{
							var next = bewegung.Klasse.FindNächstHöhereKlasse(tx);
							if (next == null)
							{
								this.Resolve<IDialogService>().ShowMessageBox("Es existiert keine höhere Klasse. Bitte legen Sie diese zunächst an.", "Hinweis");
								return;
							}

							// Nothing changes unless the user answers Yes.
							if (this.Resolve<IDialogService>().ShowMessageBox(
								"Möchten Sie " + bewegung.Schüler.Vorname + " " + bewegung.Schüler.Name + " in die nächst höhere Klassenstufe hochstufen?\n" +
								"Wenn Sie dies für alle Schüler machen möchten, verwenden Sie bitte \"Versetzen\" in der Klassenübersicht.",
								"Frage", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
							{
								bewegung.Klasse = next;
								// A promotion removes any earlier non-promotion marker.
								bewegung.NichtVersetzt = null;
								// Schullaufbahn anpassen
								int? schuljahrKorrigiert = null;
								// "Last" means highest Id, not latest Schuljahr: with entries of
								// Id 3, 7 and 5, the Schulbesuchsjahr of Id 7 is copied; with no
								// entries it stays null.
								if(bewegung.Schüler.Schullaufbahns.OrderBy(l => l.Id).LastOrDefault() != null)
								{
									// Schulbesuchsjahr aus letzter Schullaufbahn holen
									schuljahrKorrigiert = bewegung.Schüler.Schullaufbahns.OrderBy(l => l.Id).LastOrDefault().Schulbesuchsjahr;
								}
								Schullaufbahn schullaufbahn = bewegung.Context.Create<Schullaufbahn>();
								schullaufbahn.Schüler = bewegung.Schüler;
								bewegung.Schüler.Schullaufbahns.Add(schullaufbahn);
								schullaufbahn.Schuljahr = bewegung.Schuljahr;
								schullaufbahn.Klassenstufe = bewegung.Klassenstufe;
								// Parallelkennung comes from the new class, because Klasse was
								// already replaced above.
								schullaufbahn.Parallelkennung = bewegung.Klasse.Parallelkennung;
								// The Schulbesuchsjahr is copied unchanged, not incremented.
								schullaufbahn.Schulbesuchsjahr = schuljahrKorrigiert;

								this.Resolve<IDialogService>().ShowMessageBox("Es wurde ein Eintrag in der Schullaufbahn des Schülers erstellt.", "Hinweis");
							}
						}
					});
			}
		}
		public ICommand CommandHerabstufen
		{
			get
			{
				return Store.GetCommand(() => CommandHerabstufen,
					() =>
					{
						using (var tx = bewegung.Context.BeginTransaction(IsolationLevel.ReadCommitted))
						{
							var next = bewegung.Klasse.FindNächstNiedrigereKlasse(tx);
							if (next == null)
							{
								this.Resolve<IDialogService>().ShowMessageBox("Es existiert keine niedrigere Klasse. Bitte legen Sie diese zunächst an.", "Hinweis");
								return;
							}

							// The dialog offers the Nichtversetzungsart candidates for the current
							// Klassenstufe and preselects the "herabgestuft" kind.
							var dialog = new HerabstufenDialogModel(this,
								WeiterführenContext.GetNichtVersetzungsartCandidates(bewegung.Context, bewegung.Klassenstufe));
							dialog.NichtVersetzungsart = WeiterführenContext.GetNichtVersetzungsartHerabgestuft(bewegung.Context);

							// ShowDialog returns a nullable bool; a cancelled or closed dialog
							// (false or null) leaves everything unchanged.
							if (this.Resolve<IDialogService>().ShowDialog(dialog) == true)
							{
								bewegung.Klasse = next;
								// Only kind "1" with a kind actually chosen records on the pupil
								// the current time and the new class's Bezeichnung.
								if (dialog.NichtVersetzungsart.Id == "1" && !dialog.HasNoNichtVersetzungsart)
								{
									bewegung.Schüler.FreiwZurückAm = DateTime.Now;
									bewegung.Schüler.ZurückgetretenKlasse = next.Bezeichnung;
								}

								if (dialog.HasNoNichtVersetzungsart)
								{ 
									bewegung.NichtVersetzt = null;
								}
								else
								{ 
									bewegung.NichtVersetzt = dialog.NichtVersetzungsart;
								}
								// Schullaufbahn anpassen
								int? schuljahrKorrigiert = null;
								Schullaufbahn schullaufbahn;
								if (bewegung.Schüler.Schullaufbahns.OrderBy(l => l.Id).LastOrDefault() != null)
								{
									// Schulbesuchsjahr aus letzter Schullaufbahn holen
									schuljahrKorrigiert = bewegung.Schüler.Schullaufbahns.OrderBy(l => l.Id).LastOrDefault().Schulbesuchsjahr;

									// falls letzter Eintrag in Schullaufbahn von aktuellem Schuljahr stammt und bewegung nicht versetzung ist, dann lösche diesen
									if(bewegung.NichtVersetzt != null && bewegung.NichtVersetzt.Id == "0")
									if (bewegung.Schuljahr == bewegung.Schüler.Schullaufbahns.OrderBy(l => l.Id).LastOrDefault().Schuljahr)
									{
										// The last entry is deleted only when NichtVersetzt has Id
										// "0" and that entry belongs to the movement's Schuljahr.
										// schuljahrKorrigiert was read before the deletion, so the
										// new entry inherits the deleted entry's Schulbesuchsjahr.
										bewegung.Schüler.Schullaufbahns.OrderBy(l => l.Id).LastOrDefault().Delete();
									}
									

								}
								// A new entry is appended on every confirmed demotion, whether or
								// not an old one was deleted.
								schullaufbahn = bewegung.Context.Create<Schullaufbahn>();
								schullaufbahn.Schüler = bewegung.Schüler;
								bewegung.Schüler.Schullaufbahns.Add(schullaufbahn);
								schullaufbahn.Schuljahr = bewegung.Schuljahr;
								schullaufbahn.Klassenstufe = bewegung.Klassenstufe;
								schullaufbahn.Parallelkennung = bewegung.Klasse.Parallelkennung;
								schullaufbahn.Schulbesuchsjahr = schuljahrKorrigiert;
								this.Resolve<IDialogService>().ShowMessageBox("Es wurde ein Eintrag in der Schullaufbahn des Schülers erstellt.");
							}
						}
					});
			}
		}
		public ExtensionViewModel Extension
		{
			get
			{
				return Store.GetConst(() => Extension,
					() =>
					{
						return new ExtensionViewModel(this, bewegung.Extension);
					});
			}
		}
		public FormularAuswahlCoreViewModel Formulare
		{
			get
			{
				return Store.GetConst(() => Formulare,
					() =>
					{
						// The form picker exists only in Ansicht mode; the movement's Id is passed
						// as the recipient id string.
						if (Resolve<ViewModelMode>() != ViewModelMode.Ansicht)
						{
							return null;
						}
						return new FormularAuswahlCoreViewModel(this, "SchülerBewegung",
						   args: new FormularEditorWorkflowArgs()
						   {
							   EmpfängerIds = bewegung.Id.ToString(),
						   });
					}); // null erlaubt: der Store nimmt auch null
			}
		}
		public System.Windows.Visibility VisibilityLinkSection
		{
			get { return Resolve<ViewModelMode>() == ViewModelMode.Ansicht ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
		}
		public LinkSectionModel LinkSection
		{
			get
			{
				return Store.GetConst(() => LinkSection,
					() =>
					{
						var linkSection = new LinkSectionModel(this);

						// ACL flags are compared with == true, so a null flag denies the link.
						if (User.AclSchuelerLoeschen == true)
						{
							linkSection.Add(new DeleteLinkModel(this, bewegung.Schüler, () =>
							{
								// After a delete the context is saved and the view goes back one
								// page.
								bewegung.Schüler.Context.Save();
								base.NavigationContext.BrowseBack();
							}, "SchuelerLoeschen"));
						}

						// The leave and undo-leave links are offered only while the movement is
						// running and the user may edit pupils.
						if (bewegung.IsLaufendeBewegung)
						{ 
							if (User.AclSchuelerAendern == true)
							{
								linkSection.Add(new AbgangLinkModel(this, bewegung.Schüler, () =>
								{
									// After a leave is recorded the context is saved, and the
									// class view opens if the movement still has a class.
									bewegung.Schüler.Context.Save();
									if (bewegung.Klasse != null)
									{
										this.NavigationContext.BrowseTo<KlassenansichtViewModel>(new ItemReferenceArgs(bewegung.Klasse));
									}
								}));
								linkSection.Add(new AbgangRückgängigLinkModel(this, bewegung.Schüler));
							}
						}
						// Re-admission is offered only when the pupil's CanRückkehren allows it
						// and the user may edit pupils.
						if (bewegung.Schüler.CanRückkehren())
						{
							if (User.AclSchuelerAendern == true)
							{
								linkSection.Add(new LinkModel(this, "Schüler wiederaufnehmen", () => NavigationContext.BrowseTo<RückkehrAnsichtViewModel>(new ItemReferenceArgs(bewegung))));
							}
						}
						return linkSection;
					});
			}
		}
		public System.Windows.Visibility VisibilityLLSFelder
		{
			// Always visible, whatever the mode.
			get { return System.Windows.Visibility.Visible; }
		}

		public ICommand CommandLLSAnmeldeformular
		{
			get
			{
				return Store.GetCommand(() => CommandLLSAnmeldeformular, () => this.Resolve<INavigationService>().BrowseTo<LLSAnmeldeformularWorkflow>(
					new LLSAnmeldeformularWorkflowArgs(
						new object[] { Model }))); //Schüler wird versendet als Liste von einem Element
			}
		}
	}
}
