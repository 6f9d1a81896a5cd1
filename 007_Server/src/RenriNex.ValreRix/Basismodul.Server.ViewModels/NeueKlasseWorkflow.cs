/*
 * Builds the new-class workflow graph. It starts at NeueKlasseViewModel, can run
 * NeuerSchülerWorkflow as a nested node with its own item context and save workflows, and shows
 * LehrerBewegungansichtViewModel through ItemansichtAlsTeilViewModel.
 */
#pragma warning disable 108 // [cil-ignore]
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix;

namespace RenriNex.ValreRix.Basismodul
{
	[Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>))]
	[AclWorkflow("SchuelerEinteilen")]
	public class NeueKlasseWorkflow : GraphWorkflow
	{
		public NeueKlasseWorkflow(ViewModel owner)
			: base(owner)
		{
			AddNode<NeueKlasseViewModel>();
			AddNode<NeuerSchülerWorkflow>(typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>));
			AddNodeRedirected<LehrerBewegungansichtViewModel, ItemansichtAlsTeilViewModel<LehrerBewegungansichtViewModel, LehrerBewegung>>();
			Start<NeueKlasseViewModel>();
		}
	}
}
