/*
 * LINQ provider in front of NHibernate's provider. It builds NhQueryable and NhFetchQueryable
 * objects that point back to itself. When a query runs, it logs the expression, passes it through
 * the optional IExpressionConverter and hands the result to the wrapped provider. Eager-fetch
 * requests come from NHibernate's Fetch extensions and travel inside NhFetchQueryable, so
 * ThenFetch calls can extend them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using log4net;
using NHibernate.Linq;

namespace RenriNex.Entities
{
	public class NhQueryProvider : IFetchQueryProvider
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NhQueryProvider));
        private readonly System.Linq.IQueryProvider provider;
        private readonly IExpressionConverter expressionConverter;

        public NhQueryProvider(System.Linq.IQueryProvider queryProvider, IExpressionConverter expressionConverter = null)
        {
            provider = queryProvider;
            // When null, expressions reach NHibernate unchanged.
            this.expressionConverter = expressionConverter;
        }

        #region IQueryProvider Members

        /// <summary>
        /// Returning an NhQueryable bound to this provider keeps every later LINQ operator in this
        /// provider, so conversion happens only at execution.
        /// </summary>
        public System.Linq.IQueryable<TElement> CreateQuery<TElement>(System.Linq.Expressions.Expression expression)
        {
            return new NhQueryable<TElement>(this, expression);
        }

        /// <summary>
        /// Calls the generic CreateQuery for the element type read from the expression's type; an
        /// expression of type IQueryable&lt;Order&gt; gives CreateQuery&lt;Order&gt;. That type
        /// must be generic, with the element type as its first argument.
        /// </summary>
        public System.Linq.IQueryable CreateQuery(System.Linq.Expressions.Expression expression)
        {
            Expression<Action<NhQueryProvider>> expr =
                p => p.CreateQuery<object>((System.Linq.Expressions.Expression)null);

            return
                (IQueryable)
                ReflectionHelper.GetMethodDefinition(expr).MakeGenericMethod(expression.Type.GetGenericArguments()[0])
                    .Invoke(this, new object[] { expression });
        }

        public TResult Execute<TResult>(System.Linq.Expressions.Expression expression)
        {
            log.DebugFormat("Linq: {0}", expression);
            // The logged expression is the one before conversion.
            return provider.Execute<TResult>(expressionConverter == null ? expression : expressionConverter.Convert(expression));
        }

        public object Execute(System.Linq.Expressions.Expression expression)
        {
            log.DebugFormat("Linq: {0}", expression);
            return provider.Execute(expressionConverter == null ? expression : expressionConverter.Convert(expression));
        }

        public IEnumerator<TElement> ExecuteQuery<TElement>(System.Linq.Expressions.Expression expression)
        {
            log.DebugFormat("Linq: {0}", expression);
            // Called when an NhQueryable is enumerated; the wrapped provider builds its own query
            // from the converted expression, and that query is enumerated.
            return provider.CreateQuery<TElement>(expressionConverter == null ? expression : expressionConverter.Convert(expression)).GetEnumerator();
        }

        public IFetchQueryable<T, TRelated> CreateFetchQuery<T, TRelated>(IQueryable<T> query, Expression<Func<T, TRelated>> relatedObjectSelector)
        {
            // The wrapper takes the request's expression, so enumerating it through ExecuteQuery
            // includes the fetch.
            var request = EagerFetchingExtensionMethods.Fetch(query, relatedObjectSelector);
            return new NhFetchQueryable<T, TRelated>(this, request.Expression, request);
        }

        public IFetchQueryable<T, TRelated> CreateFetchManyQuery<T, TRelated>(IQueryable<T> query, Expression<Func<T, IEnumerable<TRelated>>> relatedObjectSelector)
        {
            var request = EagerFetchingExtensionMethods.FetchMany(query, relatedObjectSelector);
            return new NhFetchQueryable<T, TRelated>(this, request.Expression, request);
        }

        public IFetchQueryable<T, TRelated> CreateThenFetchQuery<T, TFetch, TRelated>(IFetchQueryable<T, TFetch> query, Expression<Func<TFetch, TRelated>> relatedObjectSelector)
        {
            // The cast requires a query made by one of these fetch methods; any other
            // IFetchQueryable implementation throws InvalidCastException.
            var request = ((NhFetchQueryable<T, TFetch>)query).Request.ThenFetch(relatedObjectSelector);
            return new NhFetchQueryable<T, TRelated>(this, request.Expression, request);
        }

        public IFetchQueryable<T, TRelated> CreateThenFetchManyQuery<T, TFetch, TRelated>(IFetchQueryable<T, TFetch> query, Expression<Func<TFetch, IEnumerable<TRelated>>> relatedObjectSelector)
        {
            var request = ((NhFetchQueryable<T, TFetch>)query).Request.ThenFetchMany(relatedObjectSelector);
            return new NhFetchQueryable<T, TRelated>(this, request.Expression, request);
        }

        #endregion
	}
}
