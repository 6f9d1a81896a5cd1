/*
 * Workflow tagged with the StalaErstellen ACL key that shows a single BedarfsmeldungViewModel page
 * and shuts down after it. The BedarfsmeldungContext is built from the resolved BasisItemContext
 * and registered before the node is added and started, so the page can resolve it.
 */
using RenriNex.ViewModels;
using RenriNex.ValreRix.Basismodul.Localization;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("StalaErstellen")]
    public class BedarfsmeldungWorkflow : GraphWorkflow
    {
        public BedarfsmeldungWorkflow(ViewModel owner)
        : base(owner)
        {
            RegisterInstance(new BedarfsmeldungContext(Resolve<BasisItemContext>()));
            AddNode<BedarfsmeldungViewModel, ShutdownGraphEdges>();

            Start<BedarfsmeldungViewModel>();
        }
    }
}
