/*
 * Exposes Session.Query<T>() of a context's session as an IQueryable whose Provider is an
 * NhQueryProvider using the context's ExpressionConverter. Operators composed on it go through
 * that provider and get converted, but enumerating this object directly runs the NHibernate query
 * unconverted.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;

namespace RenriNex.Entities
{
	public class NhItemContextTransactionQueryableDataAccess<T> : IItemContextTransactionQueryableDataAccess<T> where T : class
	{
		private readonly NhItemContextDataAccess dataAccess;
		private readonly IQueryable<T> queryable;
		private readonly System.Linq.IQueryProvider provider;

		public NhItemContextTransactionQueryableDataAccess(NhItemContextDataAccess dataAccess)
		{
			this.dataAccess = dataAccess;
			// The session is read only here, so this object keeps the session that was current at
			// construction.
			queryable = dataAccess.Session.Query<T>();
			provider = new NhQueryProvider(queryable.Provider, dataAccess.Context.ExpressionConverter);
		}

		public System.Type ElementType
		{
			get { return queryable.ElementType; }
		}

		public System.Linq.Expressions.Expression Expression
		{
			get { return queryable.Expression; }
		}

		public System.Linq.IQueryProvider Provider
		{
			get { return provider; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return queryable.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
