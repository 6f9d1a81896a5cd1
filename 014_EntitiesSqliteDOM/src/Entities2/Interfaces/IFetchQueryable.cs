using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace RenriNex.Entities
{
    /// <summary>
    /// A query that fetches related objects eagerly.
    /// </summary>
    public interface IFetchQueryable<T, TFetch> : IOrderedQueryable<T>
    {
    }

    /// <summary>
    /// Eager fetching on queries of an <see cref="IFetchQueryProvider"/>.
    /// </summary>
    public static class FetchQueryableExtensions
    {
        public static IFetchQueryable<T, TRelated> Fetch<T, TRelated>( this IQueryable<T> query,
                                                                        Expression<Func<T, TRelated>> relatedObjectSelector )
        {
            return ( (IFetchQueryProvider)query.Provider ).CreateFetchQuery( query, relatedObjectSelector );
        }

        public static IFetchQueryable<T, TRelated> FetchMany<T, TRelated>( this IQueryable<T> query,
                                                                            Expression<Func<T, IEnumerable<TRelated>>> relatedObjectSelector )
        {
            return ( (IFetchQueryProvider)query.Provider ).CreateFetchManyQuery( query, relatedObjectSelector );
        }

        public static IFetchQueryable<T, TRelated> ThenFetch<T, TFetch, TRelated>( this IFetchQueryable<T, TFetch> query,
                                                                                    Expression<Func<TFetch, TRelated>> relatedObjectSelector )
        {
            return ( (IFetchQueryProvider)query.Provider ).CreateThenFetchQuery( query, relatedObjectSelector );
        }

        public static IFetchQueryable<T, TRelated> ThenFetchMany<T, TFetch, TRelated>( this IFetchQueryable<T, TFetch> query,
                                                                                        Expression<Func<TFetch, IEnumerable<TRelated>>> relatedObjectSelector )
        {
            return ( (IFetchQueryProvider)query.Provider ).CreateThenFetchManyQuery( query, relatedObjectSelector );
        }
    }
}
