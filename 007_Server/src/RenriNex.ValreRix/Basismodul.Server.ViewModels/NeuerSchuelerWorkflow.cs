/*
 * Starts the new-student workflow. It takes the workflow's BasisItemContext, registers itself and
 * the Neu mode, and prepares an unsaved SchülerBewegung holding a new Schüler. It then starts at
 * NeuerSchülerViewModel, unless the licence has expired or a demo school already has 40 current
 * students; in those cases it shows a message and browses back.
 */
#pragma warning disable 108 // [cil-ignore]
using System;
using System.Linq;
using System.Windows;
using RenriNex.Entities;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>))]
	[AclWorkflow("SchuelerErstellen")]
	public class NeuerSchülerWorkflow : GraphWorkflow
	{
		readonly BasisItemContext context;
		
		public NeuerSchülerWorkflow(ViewModel owner, ItemReferenceArgs args)
			: base(owner)
		{
			context = Resolve<BasisItemContext>(); // Die dem Workflow zugeordnete Kontextinstanz muss auch im ErzbPersonViewModel etc. benutzt werden, also greifen wir hier auf dieselbe Instanz zu, wie z.B. im BasisItemansichtWorkflow etc.
			RegisterInstance<NeuerSchülerWorkflow>(this);
			RegisterInstance<ViewModelMode>(ViewModelMode.Neu);
			// This call must come after context is assigned, because CreateNewSchülerBewegung
			// reads context. It also resolves ItemReferenceArgs to find the target class.
			CreateNewSchülerBewegung();
			AddNode<NeuerSchülerViewModel>();
			AddNodeRedirected<ElternansichtViewModel, NeuerSchülerElternansichtViewModel>();
			
			if (context.Schule.LizenzStatus == LizenzStatus.Abgelaufen) {
				Resolve<IDialogService>().ShowMessageBox("Die Lizenz ist abgelaufen. Es können keine weiteren Schüler angelegt werden.", "Lizenz abgelaufen", MessageBoxButton.OK, MessageBoxImage.Hand);
				Resolve<INavigationService>().BrowseBack();
				return;
			}

			if (context.Schule.IsDemo == true) {
				int count = 0;

				// The transaction only wraps the count query and is disposed before any dialog is
				// shown.
				using (var transaction = context.BeginTransaction()) {
					count = transaction.QuerySchülerBewegungenAktuellDesSchuljahres().Count();
				}
				
				// Example: with 39 current students the new one can still be created as the 40th;
				// with 40 the workflow stops here.
				if (count >= 40) {
					Resolve<IDialogService>().ShowMessageBox("Dies ist nur eine Demoversion. Es können nicht mehr als 40 Schüler angelegt werden.", "Demoversion", MessageBoxButton.OK, MessageBoxImage.Hand);
					Resolve<INavigationService>().BrowseBack();
					return;
				}
				
				Start<NeuerSchülerViewModel>();
			}
			else {
				Start<NeuerSchülerViewModel>();
			}
		}
		
		public SchülerBewegung SchülerBewegung { get; set; }

		public void CreateNewSchülerBewegung()
		{
			var args = Resolve<ItemReferenceArgs>();
			using (var transaction = context.BeginTransaction()) {
				// A null Id in the arguments leaves klasse null, so the student starts without a
				// class.
				var klasse = (args.Id != null ? transaction.GetItem<Klasse>(args.GetReference()) : null);
				var item = context.Create<SchülerBewegung>();
				item.Schüler = context.Create<Schüler>();
				item.Schuljahr = context.Schule.LaufendesSchuljahr;

				var schüler = item.Schüler;
				
				if (context.Stammdaten.Bundesland == Bundesland.Hessen) {
					schüler.Wohnbundesland = context.Stammdaten["Bundesland"]["12"];
				}
					
				schüler.Wohnland = context.Stammdaten["Staat"]["000"];

				item.Klasse = klasse;
				
				// The Neuzugangsart entry is preset when there is no class or the class's Stufe is
				// below 2. For example, Stufe 1 gets it and Stufe 3 leaves it unset. First throws
				// if the list has no entry with that id.
				if (klasse == null || klasse.Stufe < 2) {
					schüler.Neuzugangsart = context.Stammdaten["Neuzugangsart"].Einträge.First(eintrag => eintrag.Id == "0");
				}
				
				SchülerBewegung = item;
			}
		}
	}
}
