/*
 * Server view model for one school class (Klasse). It exposes the class's current and departed
 * student movements, each sorted by surname and then first name, the editable level and parallel
 * code, and a class-teacher lookup. It also offers commands to add a student, delete the class,
 * export data to a file and move to related workflows. The Itemansicht attribute names
 * KlassenansichtFetcher as the loader for the class item. Several members depend on ViewModelMode:
 * form and list pickers and the student sections exist only in View mode, and the level becomes
 * editable in Neu mode.
 */
using RenriNex.ClientServices;
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.Platform.Server;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(AclWorkflow<>),
		typeof(ItemContextWorkflow<>),
		typeof(PageWorkflow<>),
		typeof(SaveWorkflow<>),
		typeof(SaveFooterWorkflow<>),
		typeof(ItemansichtWorkflow<>))]
	[AclWorkflow("SchuelerLesen")]
	[Itemansicht(Fetcher = typeof(KlassenansichtFetcher))]
	[DisplayName("Klasse")]
	public class KlassenansichtViewModel : BasismodulViewModel, IRemoteFetchHint
	{
		private readonly Klasse klasse;
		private readonly BasisItemContext context;
		private readonly FileSystemService fileSystemService;

		public KlassenansichtViewModel(ViewModel owner, Klasse klasse)
			: base(owner, klasse)
		{
			this.klasse = klasse;
			this.context = this.Resolve<BasisItemContext>();
			this.fileSystemService = this.Resolve<FileSystemService>();
		}

		/// <summary>
		/// The registered paths match the User property and the two movement collections below, so
		/// remote fetch covers them together with this view model.
		/// </summary>
		public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
		{
			remoteFetchPaths.Add("User");
			remoteFetchPaths.Add("SchülerBewegungenAktuell?[]");
			remoteFetchPaths.Add("SchülerBewegungenAbgegangen?[]");
		}

		public Klasse Klasse
		{
			get { return this.klasse; }
		}

		public ViewModelCollection SchülerBewegungenAktuell
		{
			get
			{
				// The collection is built from the class's current movements, ordered by the
				// student's Name and then Vorname; for example Meier Anna comes before Meier Paul,
				// which comes before Schulz Ben. The store entry is keyed by the property
				// expression.
				return this.Store.GetConst(
					() => this.SchülerBewegungenAktuell,
					() => new ViewModelCollection(
						this,
						this.klasse.SchülerBewegungenAktuell
							.OrderBy((bew) => bew.Schüler.Name)
							.ThenBy((bew) => bew.Schüler.Vorname)
					)
				);
			}
		}

		public ViewModelCollection SchülerBewegungenAbgegangen
		{
			get
			{
				return this.Store.GetConst(
					() => this.SchülerBewegungenAbgegangen,
					() => new ViewModelCollection(
						this,
						this.klasse.SchülerBewegungenAbgegangen
							.OrderBy((bew) => bew.Schüler.Name)
							.ThenBy((bew) => bew.Schüler.Vorname)
					)
				);
			}
		}

		public IViewModel Stufe
		{
			get
			{
				// The level is given Edit access only when the view is in Neu mode; in every other
				// mode it uses ViewModelAccess.Egal.
				return this.Store.GetDefault<IViewModel, Klassenstufe>(() => this.Stufe, () => this.klasse.Stufe,
				this.Resolve<ViewModelMode>() == ViewModelMode.Neu ? ViewModelAccess.Edit : ViewModelAccess.Egal
					);
			}
		}

		public IViewModel Parallelkennung
		{
			get
			{
				// Unlike Stufe, the parallel code is requested with Edit access regardless of
				// mode.
				return this.Store.GetDefault<IViewModel, string>(() => this.Parallelkennung, () => this.klasse.Parallelkennung,
					ViewModelAccess.Edit
					);
			}
		}

		public PersonLookupModel<Klasse> Klassenlehrer
		{
			get
			{
				return this.Store.GetConst(
					() => this.Klassenlehrer,
					() => new PersonLookupModel<Klasse>(this, this.klasse, (x) => x.Klassenlehrer)
				);
			}
		}

		public ICommand CommandAddSchüler
		{
			get
			{
				return this.Store.GetCommand(() => this.CommandAddSchüler,
					() =>
					{
						// Passes the current class as an ItemReferenceArgs, whose Id is read from
						// the class only when it is accessed.
						NavigationContextHelper.BrowseTo<NeuerSchülerWorkflow>(
							this.NavigationContext,
							new ItemReferenceArgs(this.klasse)
						);
					}
				);
			}
		}

		public Visibility VisibilitySchülers
		{
			get
			{
				// The students section is shown only in View mode and is collapsed in Neu and any
				// other mode.
				if (this.Resolve<ViewModelMode>() != ViewModelMode.View)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		public Visibility VisibilityLinkSection
		{
			get
			{
				if (this.Resolve<ViewModelMode>() != ViewModelMode.View)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		public Visibility VisibilityDelete
		{
			get
			{
				// Deletion is offered only while the class has no movements at all in
				// SchülerBewegungenAlle; a single movement is enough to hide it.
				if (this.klasse.SchülerBewegungenAlle.Count > 0)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		[Remote]
		public FormularAuswahlCoreViewModel Formulare
		{
			get
			{
				return this.Store.GetConst(
					() => this.Formulare,
					() =>
					{
						// Outside View mode the factory yields null, so the form picker is absent
						// while creating or editing.
						if (this.Resolve<ViewModelMode>() != ViewModelMode.View)
							return null;

						// The picker is limited to the "SchülerBewegung" forms and scoped to this
						// class through the serialized KlassePartition.
						return new FormularAuswahlCoreViewModel(
							this,
							"SchülerBewegung",
							new FormularEditorWorkflowArgs
							{ KlassePartition = new KlassePartition(this.klasse).ToArgsString() }
						);
					},
					null,
					true
				);
			}
		}

		[Remote]
		public ListenlayoutAuswahlCoreViewModel Listen
		{
			get
			{
				return this.Store.GetConst(
					() => this.Listen,
					() =>
					{
						if (this.Resolve<ViewModelMode>() != ViewModelMode.View)
							return null;

						return new ListenlayoutAuswahlCoreViewModel(
							this,
							"Schüler",
							new ListenlayoutWorkflowArgs
							{ KlassePartition = new KlassePartition(this.klasse).ToArgsString() }
						);
					},
					null,
					true
				);
			}
		}

		public ICommand BrowseToKlasseneinteilung
		{
			get
			{
				// Navigates to the class division of the Klassenstufe that the class's Einteilung
				// belongs to, not to this class alone.
				return Store.GetCommand(
					() => BrowseToKlasseneinteilung,
					() => NavigationContextHelper.BrowseTo<KlasseneinteilungWorkflow>(
						this.Resolve<INavigationService>(),
						new KlassenstufePartitionArgs(this.klasse.Einteilung.Klassenstufe)
					)
				);
			}
		}

		public Visibility CommandEinteilungVisibility
		{
			get
			{
				// The command is visible only when both conditions hold: the Einteilung belongs to
				// the running school year and it has at least one current student movement.
				if (this.klasse.Einteilung.IsLaufendesSchuljahr == false)
				{ return Visibility.Collapsed; }

				if (this.klasse.Einteilung.SchülerBewegungenAktuellCount <= 0)
				{ return Visibility.Collapsed; }

				return Visibility.Visible;
			}
		}

		public ICommand CommandDelete
		{
			get
			{
				return this.Store.GetCommand(() => this.CommandDelete,
					() =>
					{
						// Nothing happens unless the user answers Yes. The class is then deleted,
						// the context is saved, and only after that does navigation go back, so
						// the previous view opens once the deletion is stored.
						if (this.Resolve<IDialogService>().ShowMessageBox("Soll die Klasse wirklich gelöscht werden?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
						{
							this.klasse.Delete();
							this.Resolve<BasisItemContext>().Save();
							this.Resolve<INavigationService>().BrowseBack();
						}
					}
				);
			}
		}

		public ICommand CommandExportFZ
		{
			get
			{
				return this.Store.GetCommand(() => this.CommandExportFZ,
					() =>
					{
						// The file name is built from the trimmed Bezeichnung with all spaces
						// removed; for example " 5 a " becomes "5 a", then "5a", giving
						// "Renvodor-Zeugnis-SchülerDaten-Klasse-5a.fs2fz".
						var download = new SaveFileDialogModel(this)
						{
							ContentType = "application/octet-stream",
							FileName = "Renvodor-Zeugnis-SchülerDaten-"
							+ "Klasse-"
							+ this.klasse.Bezeichnung.Trim().Replace(" ", "")
							+ ".fs2fz"
						};

						// ShowDialog returns a nullable bool, so both a cancel and a null result
						// skip the export.
						if (this.Resolve<IDialogService>().ShowDialog(download) == true)
						{
							using (var tx = this.context.BeginTransaction())
							{
								// The export lines are read inside the transaction that the using
								// block disposes, so ExportFZ runs before that transaction ends.
								download.Content.WriteAllLines(
									this.Resolve<BasisItemContext>().ExportFZ(tx, klasse)
								);
							}
						}
					}
				);
			}
		}

		public ICommand CommandLLSAnmeldeformular
		{
			get
			{
				// Only movements whose student has IsAbgang set to false are passed to the
				// registration form.
				return Store.GetCommand(() => CommandLLSAnmeldeformular,
					() => NavigationContextHelper.BrowseTo<LLSAnmeldeformularWorkflow>(
						this.Resolve<INavigationService>(),
						new LLSAnmeldeformularWorkflowArgs(
							this.klasse.SchülerBewegungenAlle
								.Where((bewegung) => bewegung.Schüler.IsAbgang == false)
						)
					)
				);
			}
		}

		public User User
		{
			get { return this.Resolve<UserSessionState>().User; }
		}
	}
}
