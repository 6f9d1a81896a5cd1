/*
 * Generic workflow that creates a BasisItemContext, registers it with the owner, and shows a
 * resolved T inside a PageInfoViewModel. A WaitControlModel is the content until the page is built
 * and replaces it.
 */
using RenriNex.Entities;
using RenriNex.Entities.Localization;
using RenriNex.ValreRix.Platform;
using RenriNex.ViewModels;
using System.ComponentModel.Composition;


namespace RenriNex.ValreRix.Basismodul
{
    [GenericWorkflowDefinition]
    public class ItemContextWorkflow<T> : ContentViewModel
        where T : ViewModel
    {
        public ItemContextWorkflow(ViewModel owner, ItemPersistenceService<BasisItemContext> persistenceService) :
            base(owner)
        {
            Content = new WaitControlModel(this);

            var context = persistenceService.CreateContext(this);
            // Registration happens before T is resolved and the page is built.
            owner.RegisterInstance(context);

            Content = new PageInfoViewModel(this, context, Resolve<T>());
        }

        protected override void OnDisposing()
        {
            Content = null;
        }
    }
}
