/*
 * A workflow-marked view model with no state of its own; construction only hands the owner to the
 * base class.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration;

[Workflow()]
public class AdminShutdownViewModel : ViewViewModel
{
    public AdminShutdownViewModel(ViewModel? owner, RedirectionArgs redirectionArgs) : base(owner)
    {

    }
}
