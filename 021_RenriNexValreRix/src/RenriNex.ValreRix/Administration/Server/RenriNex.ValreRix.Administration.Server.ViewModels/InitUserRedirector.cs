/*
 * Redirects to the initial user page while no User row exists, querying through a fresh context
 * and transaction on every check.
 */
using System;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Basismodul;
using System.Data;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Entities.Queryable;

namespace RenriNex.ValreRix.Administration
{
    public class InitUserRedirector : PageRedirector<InitUserViewModel>
    {
        public InitUserRedirector(IRedirector sub = null) : base(sub)
        {
        }

        protected override bool ShouldRedirect(TopicViewModel topic)
        {
            using (var context = topic.Resolve<ItemPersistenceServiceFactory<BasisItemContext>>().CreatePersistenceService(null).CreateContext(null))
            {
                using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // Once one user is saved, the count is non-zero and navigation passes through.
                    return tx.Query<User>().Count() == 0;
                }
            }
        }
    }
}
