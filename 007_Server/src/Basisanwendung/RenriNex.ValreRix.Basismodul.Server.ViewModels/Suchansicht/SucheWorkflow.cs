/*
 * Starts a search. It shows a wait control and creates a fresh BasisItemContext from the
 * persistence service. It then stores the term as variable "Q" and registers the context on the
 * owner. After that it builds SuchansichtViewModel, which resolves the context and reads the term.
 */
using RenriNex.Ambassador;
using RenriNex.ViewModels;
using RenriNex.ValreRix.Platform;
using RenriNex.Entities;
using System.Linq.Expressions;
using RenriNex.Entities.Filtering;
using RenriNex.Entities.Fetching;
using LinqKit;

namespace RenriNex.ValreRix.Basismodul
{
    [Workflow()]
    public class SucheWorkflow : ContentViewModel
    {
        public SucheWorkflow(ViewModel owner, SucheWorkflowArgs args)
            : base(owner)
        {
            this.Content = new WaitControlModel(this);

            string q = (args != null ? args.Q : null);
            var persistenceService = this.Resolve<ItemPersistenceServiceFactory<BasisItemContext>>().CreatePersistenceService();
            BasisItemContext context = persistenceService.CreateContext(this);
            // Null args store a null term, which SuchansichtViewModel's Q setter turns into an
            // empty string.
            context.Variables.Add("Q", q);

            owner.RegisterInstance(context);

            this.Content = new SuchansichtViewModel(this);
        }
    }
}
