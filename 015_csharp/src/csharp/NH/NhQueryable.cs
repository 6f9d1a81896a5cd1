/*
 * Query object holding an expression and an NhQueryProvider, with enumeration handed to the
 * provider. Implementing IOrderedQueryable<T> lets OrderBy results be cast to it and ThenBy be
 * chained on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace RenriNex.Entities
{
	public class NhQueryable<T> : IOrderedQueryable<T>
	{
		private readonly NhQueryProvider provider;
        private readonly Expression expression;

		public NhQueryable(NhQueryProvider provider, Expression expression)
		{
			this.provider = provider;
            this.expression = expression;
		}

		public IEnumerator<T> GetEnumerator()
		{
            // Each enumeration runs the query again through the provider.
            return provider.ExecuteQuery<T>(expression);
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public Type ElementType
		{
            get { return typeof(T); }
		}
		
		public Expression Expression
		{
            get { return expression; }
		}

        public System.Linq.IQueryProvider Provider
        {
            // Exposing the NhQueryProvider makes LINQ operators build the next query through it.
            get { return provider; }
        }
	}
}
