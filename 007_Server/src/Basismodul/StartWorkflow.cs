/*
 * Shows the start page as a content view whose only content is a new StartseiteModel owned by this
 * workflow.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow(
        typeof(ItemContextWorkflow<>),
        Name = "Startseite"
        )]
    public class StartWorkflow : ContentViewModel
    {
        public StartWorkflow(ViewModel owner, BasisItemContext context) : base(owner)
        {
            Content = new StartseiteModel(this);
        }

    }
}
