/*
 * View model for a VerwaltungsmitarbeiterBewegung, loaded by VerwaltungsmitarbeiterBewegungFetcher
 * under the LehrerLesen and LehrerAendern rights. Its LinkSection offers actions on the employee:
 * assigning them to the school's Sekretariat or as Hausmeister in the shared BasisItemContext,
 * deleting them, recording a departure and undoing that departure.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.ComponentModel;
using System.Data;
using System.Windows;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(AclWorkflow<>),
						typeof(ItemContextWorkflow<>),
						typeof(PageWorkflow<>),
						typeof(SaveWorkflow<>),
						typeof(SaveFooterWorkflow<>),
						typeof(ItemansichtWorkflow<>), Name = "Mitarbeiteransicht")]
	[AclWorkflow("LehrerLesen", Aendern = "LehrerAendern")]
	[Itemansicht(Fetcher = typeof(VerwaltungsmitarbeiterBewegungFetcher))]
	[DisplayName("Mitarbeiter")]
	public class VerwaltungsmitarbeiterBewegungansichtViewModel : PersonBewegungViewModel
	{
		private readonly VerwaltungsmitarbeiterBewegung bewegung;
		private readonly ViewModelMode mode;
		

		public VerwaltungsmitarbeiterBewegungansichtViewModel(ViewModel owner, VerwaltungsmitarbeiterBewegung bewegung, ViewModelMode mode) : base(owner, bewegung)
		{
			this.bewegung = bewegung;
			this.mode = mode;
		}

		public LinkSectionModel LinkSection
		{
			get
			{
				var context = Resolve<BasisItemContext>();

				var linkSectionModel = new LinkSectionModel(this)
				{
				new LinkModel(this, "Mitarbeiter dem Sekretariat zuweisen", () =>
				{
					// Only changes the school in the shared context and confirms with a message
					// box; nothing is saved in this callback.
					context.Schule.Sekretariat = bewegung.Verwaltungsmitarbeiter;
					Resolve<IDialogService>().ShowMessageBox("Person wurde dem Sekretariat zugeordnet.", "Bestätigung", MessageBoxButton.OK);
				}),
				new LinkModel(this, "Mitarbeiter als Hausmeister festlegen", () =>
				{
					context.Schule.Hausmeister = bewegung.Verwaltungsmitarbeiter;
					Resolve<IDialogService>().ShowMessageBox("Person wurde als Hausmeister gesetzt.", "Bestätigung", MessageBoxButton.OK);
				}),
				new DeleteLinkModel(this, bewegung.Verwaltungsmitarbeiter, () =>
				{
					context.Save(IsolationLevel.ReadCommitted);
					NavigationContext.BrowseBack();
				}, "LehrerLoeschen"),
				new AbgangLinkModel(this, bewegung.Verwaltungsmitarbeiter, () =>
				{
					context.Save(IsolationLevel.ReadCommitted);
					NavigationContext.BrowseTo<MitarbeiterübersichtWorkflow>();
				}),
				new AbgangRückgängigLinkModel(this, bewegung.Verwaltungsmitarbeiter)
						};
				// The section is built on every read, but the factory given to the store returns
				// it only in Edit mode; every other mode yields null.
				return Store.GetConst(() => LinkSection, () =>
					mode == ViewModelMode.Edit
						? linkSectionModel
						: null);
			}
		}
	}
}
