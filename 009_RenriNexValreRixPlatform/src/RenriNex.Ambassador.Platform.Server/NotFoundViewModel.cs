/*
 * Empty view model marked with the Workflow attribute, so assembly scans list it.
 */
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Platform
{
    [Workflow()]
    public class NotFoundViewModel : ViewModel
    {
        public NotFoundViewModel(ViewModel owner)
            : base(owner)
        {
        }
    }
}
