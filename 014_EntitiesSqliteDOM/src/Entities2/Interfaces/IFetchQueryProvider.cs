/*
 * Extends a LINQ query provider with four factory methods that wrap a query into a fetch query,
 * naming a related object or collection to load along with the main items. The Fetch and FetchMany
 * variants start from a plain IQueryable<T>. The ThenFetch variants take an existing fetch query
 * and go one level deeper from its TFetch element. A chain therefore begins with a Fetch call and
 * may continue with ThenFetch calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace RenriNex.Entities
{
    public interface IFetchQueryProvider : IQueryProvider
    {
        IFetchQueryable<T, TRelated> CreateFetchQuery<T, TRelated>( IQueryable<T> query,
                                                                    Expression<Func<T, TRelated>> relatedObjectSelector );

        IFetchQueryable<T, TRelated> CreateFetchManyQuery<T, TRelated>( IQueryable<T> query,
                                                                        Expression<Func<T, IEnumerable<TRelated>>>
                                                                            relatedObjectSelector );

        /// <summary>
        /// The result keeps the root type T and moves the related type to TRelated, so it can be
        /// passed into another ThenFetch call.
        /// </summary>
        IFetchQueryable<T, TRelated> CreateThenFetchQuery<T, TFetch, TRelated>( IFetchQueryable<T, TFetch> query,
                                                                                Expression<Func<TFetch, TRelated>>
                                                                                    relatedObjectSelector );

        IFetchQueryable<T, TRelated> CreateThenFetchManyQuery<T, TFetch, TRelated>( IFetchQueryable<T, TFetch> query,
                                                                                    Expression
                                                                                        <Func<TFetch,
                                                                                            IEnumerable<TRelated>>>
                                                                                        relatedObjectSelector );
    }
}
