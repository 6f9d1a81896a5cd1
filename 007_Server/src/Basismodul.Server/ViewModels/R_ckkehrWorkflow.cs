/*
 * Two-node re-admission graph that starts at the selection page wrapped in PageWorkflow. The
 * second node pairs SchülerBewegungansichtViewModel with RückkehrAnsichtViewModel and
 * ShutdownGraphEdges. The workflow requires SchuelerAendern through AclWorkflow.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Platform.Remoting;
using RenriNex.Remoting.Server;
using RenriNex.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(typeof(AclWorkflow<>), typeof(ItemContextWorkflow<>))]
    [AclWorkflow("SchuelerAendern")]
    public class RückkehrWorkflow : GraphWorkflow
    {
        public RückkehrWorkflow(ViewModel owner) : base(owner)
        {
            this.AddNodeRedirected<RückkehrAuswahlViewModel, PageWorkflow<RückkehrAuswahlViewModel>>();
            this.AddNodeRedirected<SchülerBewegungansichtViewModel, RückkehrAnsichtViewModel, ShutdownGraphEdges>();

            this.Start<RückkehrAuswahlViewModel>();
        }
    }
}
