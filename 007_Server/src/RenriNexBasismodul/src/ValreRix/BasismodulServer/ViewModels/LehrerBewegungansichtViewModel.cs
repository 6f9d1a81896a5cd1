/*
 * View model for a LehrerBewegung, loaded by LehrerBewegungFetcher under the LehrerLesen and
 * LehrerAendern rights. It keeps an absence list that is rebuilt whenever the filter's Zeitraum
 * changes, and a command that opens the absence view for this movement. In Edit mode only, it also
 * offers form selection and a link section, whose actions each depend on the user's rights. It
 * asks remote fetching to include the User path.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.ViewModels.WebHelper;
using RenriNex.WebHelper.MobileVerwaltung.DataAccess;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Input;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(AclWorkflow<>),
						typeof(ItemContextWorkflow<>),
						typeof(PageWorkflow<>),
						typeof(SaveWorkflow<>),
						typeof(SaveFooterWorkflow<>),
						typeof(ItemansichtWorkflow<>), Name = "Lehreransicht")]
	[AclWorkflow("LehrerLesen", Aendern = "LehrerAendern")]
	[Itemansicht(Fetcher = typeof(LehrerBewegungFetcher))]
	[DisplayName("Lehrer")]
	public class LehrerBewegungansichtViewModel : PersonBewegungViewModel, IRemoteFetchHint
	{
		private readonly LehrerBewegung bewegung;
		private readonly ViewModelMode mode;

		public LehrerBewegungansichtViewModel(ViewModel owner, LehrerBewegung bewegung, ViewModelMode mode)
			: base(owner, bewegung)
		{
			this.bewegung = bewegung;
			this.mode = mode;

			// The filter must exist before UpdateAbwesenheitsliste runs, because the list is built
			// from its Zeitraum.
			AbwesenheitenFilter = new AbwesenheitenFilterViewModel(this);
			AbwesenheitenFilter.ZeitraumChanged += delegate { UpdateAbwesenheitsliste(); };

			UpdateAbwesenheitsliste();

			// The absence view receives a one-element id list holding only this movement's id.
			CommandBrowseToAbwesenheiten = new RelayCommand(p => { Resolve<INavigationService>().BrowseTo<AbwesenheitenansichtViewModel>(new IdsWorkflowArgs(new[] { bewegung.Id })); });
		}

		private void UpdateAbwesenheitsliste()
		{
			// Each call replaces the list with one for the current Zeitraum and raises a change
			// event, so bindings pick up the new instance.
			Abwesenheitsliste = new LehrerAbwesenheitslisteViewModel(this, bewegung, AbwesenheitenFilter.Zeitraum);
			RaisePropertyChanged(new PropertyChangedEventArgs("Abwesenheitsliste"));
		}

		public void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths)
		{
			remoteFetchPaths.Add("User");
		}

		public AbwesenheitenFilterViewModel AbwesenheitenFilter { get; private set; }

		public LehrerAbwesenheitslisteViewModel Abwesenheitsliste { get; set; }

		public ICommand CommandBrowseToAbwesenheiten { get; private set; }

		public FormularAuswahlCoreViewModel Formulare
		{
			get
			{
				// Forms are offered only when the resolved mode is Edit. They are keyed by
				// "LehrerBewegung" and addressed to this movement's id as text.
				return Store.GetConst(() => Formulare,
					() => (Resolve<ViewModelMode>() == ViewModelMode.Edit)
									? new FormularAuswahlCoreViewModel(this, "LehrerBewegung", new FormularEditorWorkflowArgs { EmpfängerIds = bewegung.Id.ToString() })
									: null,
					null, true);
			}
		}

		public LinkSectionModel LinkSection
		{
			get
			{
				var context = Resolve<BasisItemContext>();


				// Links are added only when the matching rights flag equals true: LehrerAendern
				// for the Rektor, Konrektor, departure and undo links, and LehrerLoeschen for
				// deletion.
				var linkSectionModel = new LinkSectionModel(this);
				if (User.AclLehrerAendern == true)
					linkSectionModel.Add(new LinkModel(this, "Als Rektor festlegen", () =>
					{
						context.Schule.Rektor = bewegung.Lehrer;
						Resolve<IDialogService>().ShowMessageBox("Der Lehrer wurde als Rektor der Schule eingesetzt.", "Bestätigung", MessageBoxButton.OK);
					}));
				if (User.AclLehrerAendern == true)
					linkSectionModel.Add(new LinkModel(this, "Als Konrektor festlegen", () =>
					{
						context.Schule.Konrektor = bewegung.Lehrer;
						Resolve<IDialogService>().ShowMessageBox("Der Lehrer wurde als Konrektor der Schule eingesetzt.", "Bestätigung", MessageBoxButton.OK);
					}));
				if (User.AclLehrerLoeschen == true)
					linkSectionModel.Add(new DeleteLinkModel(this, bewegung.Lehrer, () =>
					{
						context.Save(IsolationLevel.ReadCommitted);
						NavigationContext.BrowseBack();
					}, "LehrerLoeschen"));
				if (User.AclLehrerAendern == true)
					linkSectionModel.Add(new AbgangMitGrundLinkModel(this, bewegung.Lehrer, () =>
					{
						context.Save(IsolationLevel.ReadCommitted);
						NavigationContext.BrowseTo<MitarbeiterübersichtWorkflow>();
					}));
				if (User.AclLehrerAendern == true)
					linkSectionModel.Add(new AbgangMitGrundRückgängigLinkModel(this, bewegung.Lehrer));

				// Outside Edit mode the factory yields null, whatever links were added above.
				return Store.GetConst(() => LinkSection, () =>
					mode == ViewModelMode.Edit
						? linkSectionModel
						: null);
			}
		}
	}
}
