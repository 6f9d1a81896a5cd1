/*
 * Opens the class overview for users with the SchuelerLesen ACL. It supplies the undo callback:
 * once confirmed, a serializable save clears Content and reverses the versetzen step in the same
 * transaction. It then browses to a fresh overview.
 */
namespace RenriNex.ValreRix.Basismodul
{
	using RenriNex.Entities;
	using RenriNex.ValreRix.Platform;
	using RenriNex.Remoting.Server;
	using RenriNex.ViewModels.Server;
	using RenriNex.ViewModels;
	using System;
	using System.Data;

	[Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(PageWorkflow<>))]
	[AclWorkflow("SchuelerLesen")]
	public class KlassenübersichtWorkflow : ContentViewModel
	{
		public KlassenübersichtWorkflow(ViewModel owner, BasisItemContext context)
			: base(owner)
		{
			Content = new KlassenübersichtViewModel(this, context, () =>
			{
				var dialog = new BestätigungDialogModel(this, "Bitte bestätigen Sie, dass der Versetzungsvorgang rückgängig gemacht werden soll. Dabei gehen alle seither eingegebenen Daten verloren.");
				if (Resolve<IDialogService>().ShowDialog(dialog) == true)
				{
					context.Save(tx =>
						{
							// Content is cleared before the undo runs, and the overview is rebuilt
							// by the navigation below.
							Content = null;
							WeiterführenContext.WeiterführenRückgängig(context, tx);
						}, IsolationLevel.Serializable);
					Resolve<INavigationService>().BrowseTo<KlassenübersichtWorkflow>();
				}
			});
		}
	}
}
