/*
 * Wraps an NHibernate fetch request as a query of this library's own provider. The request is kept
 * so NhQueryProvider can extend it with ThenFetch or ThenFetchMany.
 */
using System.Linq.Expressions;
using NHibernate.Linq;

namespace RenriNex.Entities
{
    public class NhFetchQueryable<T, TFetch> : NhQueryable<T>, IFetchQueryable<T, TFetch>
    {
        private readonly INhFetchRequest<T, TFetch> request;

        public NhFetchQueryable(NhQueryProvider provider, Expression expression, INhFetchRequest<T, TFetch> request)
            : base(provider, expression)
        {
            this.request = request;
        }

        public INhFetchRequest<T, TFetch> Request
        {
            get { return request; }
        }
    }
}
