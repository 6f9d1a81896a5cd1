/*
 * Creates a Klasseneinteilung for the requested Klassenstufe in the workflow's item context and
 * registers it for the pages. It adds an overview node plus class and teacher views, redirected so
 * that they show as parts inside an item view. The workflow then starts at the overview.
 */
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
    [WorkflowAttribute(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>), typeof(SaveWorkflow<>))]
    [AclWorkflowAttribute("SchuelerEinteilen")]
    public class KlasseneinteilungWorkflow : GraphWorkflow
    {
        public KlasseneinteilungWorkflow(ViewModel owner, KlassenstufePartitionArgs args)
            : base(owner, null)
        {
            var context = Resolve<BasisItemContext>();
            RegisterInstance(new Klasseneinteilung(context, args.Klassenstufe));

            AddNode<KlasseneinteilungAnsichtViewModel>();
            AddNodeRedirected<KlassenansichtViewModel, ItemansichtAlsTeilViewModel<KlassenansichtViewModel, Klasse>>();
            AddNodeRedirected<LehrerBewegungansichtViewModel, ItemansichtAlsTeilViewModel<LehrerBewegungansichtViewModel, LehrerBewegung>>();
            Start<KlasseneinteilungAnsichtViewModel>();
        }
    }
}
