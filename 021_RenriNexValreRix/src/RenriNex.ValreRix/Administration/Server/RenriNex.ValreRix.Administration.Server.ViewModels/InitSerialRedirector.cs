/*
 * Redirects to the school initialization page while the database holds no school, checking in a
 * fresh context and transaction on every call. Navigation to ImportMandantViewModel is excluded
 * from the redirect.
 */
using System;
using RenriNex.ValreRix.Platform;
using System.Collections.Generic;
using RenriNex.ValreRix.Basismodul;
using System.Data;
using System.Linq;
using RenriNex.Entities;
using RenriNex.Entities.Queryable;

namespace RenriNex.ValreRix.Administration
{
    public class InitSerialRedirector : PageRedirector<InitSerialViewModel>
    {
        public InitSerialRedirector(IRedirector sub = null) : base(sub)
        {
        }

        protected override IEnumerable<Type> Ignores
        {
            get
            {
                yield return typeof(ImportMandantViewModel);
            }
        }

        protected override bool ShouldRedirect(TopicViewModel topic)
        {
            using (var context = topic.Resolve<ItemPersistenceServiceFactory<BasisItemContext>>().CreatePersistenceService(null).CreateContext(null))
            {
                using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // Zero Schule rows triggers the redirect; once one school is saved, navigation
                    // passes through.
                    return tx.Query<Schule>().Count() == 0;
                }
            }
        }
    }
}
