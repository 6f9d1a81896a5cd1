/*
 * Defines the statistics export as a graph of pages. It registers one StalaExportContext shared by
 * the pages, then adds the pages in order: teacher list, checks, preview, export and success. The
 * user's rights decide which page comes first.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(
        typeof(AclWorkflow<>),
        typeof(ItemContextWorkflow<>),
        typeof(SaveWorkflow<>))]
    [AclWorkflow("StalaErstellen")]
    public class StalaWorkflow : GraphWorkflow
    {
        public StalaWorkflow(ViewModel owner) : base(owner)
        {
            // Registered before the nodes are added, so pages such as the check view resolve this
            // same export context.
            RegisterInstance(new StalaExportContext(Resolve<FileSystemService>(), Resolve<BasisItemContext>(), Resolve<UserCommandLineOptions>()));
            AddNode<StalaLehrerlisteViewModel>();
            AddNode<StalaPlausiAnsichtViewModel, NextGraphEdges<StalaExportVorschauViewModel>>();
            AddNode<StalaExportVorschauViewModel>();
            AddNode<StalaExportViewModel>();
            AddNode<StalaExportSuccessViewModel, ShutdownGraphEdges>();
            // Only a value of true starts with the teacher list; any other value starts directly
            // with the check view.
            if (Resolve<UserSessionState>().User.AclLehrerAendern == true)
            {
                Start<StalaLehrerlisteViewModel>();
            }
            else
            {
                Start<StalaPlausiAnsichtViewModel>();
            }
        }
    }
}
