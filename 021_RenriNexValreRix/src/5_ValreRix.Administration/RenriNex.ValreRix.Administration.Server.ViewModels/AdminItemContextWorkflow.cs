/*
 * Shows a view model of type T inside a new BasisItemContext. A wait placeholder is shown first,
 * then the context is created and registered on the owner so that T can resolve it, and then T
 * replaces the placeholder.
 */
using RenriNex.Entities;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;

namespace RenriNex.ValreRix.Administration
{
    [GenericWorkflowDefinition]
    public class AdminItemContextWorkflow<T> : ContentViewModel where T : ViewModel
    {
        public AdminItemContextWorkflow(ViewModel owner, ItemPersistenceService<BasisItemContext> persistenceService)
          : base(owner)
        {
            // this.Content has to be set, otherwise WorkflowSupport encapsulates it into a new Hostview (with UI switches)
            Content = new WaitControlModel(this);
            BasisItemContext context = persistenceService.CreateContext(this);
            owner.RegisterInstance(context);

            Content = Resolve<T>();
        }

        protected override void OnDisposing()
        {
            // Releasing Content on dispose drops this workflow's reference to the T instance.
            Content = null;
        }
    }
}
