/*
 * Keyed full outer joins over two sequences, plus a Merge built on them that brings a target list
 * in line with a source. Both joins build a lookup for each side, take the union of their keys and
 * project per key, so a key found on only one side still appears. FullOuterJoin yields one row per
 * pairing, with the given defaults filling the missing side. FullOuterGroupJoin yields one row per
 * key with both groups, and either group may be empty.
 */
using System.Collections.Generic;

namespace System.Linq
{
    public static class LinqHelper
    {
        public static IEnumerable<TTarget> Merge<TTarget, TSource, TKey>(this IEnumerable<TTarget> targetItems, IEnumerable<TSource> sourceItems,
            Func<TTarget, TKey> selectKeyTarget, Func<TSource, TKey> selectKeySource, Func<TSource, TTarget> onInsert,
            Action<TTarget, TSource> onUpdate = null, Action<TTarget> onDelete = null)
        {
            // Missing callbacks become no-ops so the loop below can call them without checks.
            onUpdate ??= new Action<TTarget, TSource>((target, source) => { });
            onDelete ??= new Action<TTarget>(target => { });

            // Changes go into a copy. targetItems itself is left as it is, and only the returned
            // list reflects the merge.
            List<TTarget> result = targetItems.ToList();

            // With the default fill values, a target with no source partner is paired with null,
            // and the other way round. The three branches below tell the cases apart that way.
            var intersect = targetItems.FullOuterJoin(sourceItems, selectKeyTarget, selectKeySource, (targetItem, sourceItem, id) => new { targetItem, sourceItem });

            foreach (var item in intersect)
            {
                TTarget targetItem = item.targetItem;
                TSource sourceItem = item.sourceItem;

                // Example: target keys {1,2} and source keys {2,3}. Key 2 is updated, key 1 is
                // deleted and removed, and key 3 is inserted through onInsert.
                if (!Equals(targetItem, null) && !Equals(sourceItem, null))
                {
                    onUpdate(targetItem, sourceItem);
                }
                else if (!Equals(targetItem, null) && Equals(sourceItem, null))
                {
                    onDelete(targetItem);
                    // List.Remove takes out only the first equal item.
                    result.Remove(targetItem);
                }
                else if (Equals(targetItem, null) && !Equals(sourceItem, null))
                {
                    TTarget newTarget = onInsert(sourceItem);
                    // onInsert may return null to leave a source item out.
                    if (!Equals(newTarget, null))
                    {
                        result.Add(newTarget);
                    }
                }
            }

            return result;
        }

        public static IEnumerable<TResult> FullOuterGroupJoin<TA, TB, TKey, TResult>(
            this IEnumerable<TA> a, IEnumerable<TB> b,
            Func<TA, TKey> selectKeyA, Func<TB, TKey> selectKeyB,
            Func<IEnumerable<TA>, IEnumerable<TB>, TKey, TResult> projection,
            IEqualityComparer<TKey> cmp = null)
        {
            cmp = cmp ?? EqualityComparer<TKey>.Default;
            var alookup = a.ToLookup(selectKeyA, cmp);
            var blookup = b.ToLookup(selectKeyB, cmp);

            // The set uses the same comparer, so keys that are equal under cmp appear once.
            var keys = new HashSet<TKey>(alookup.Select(p => p.Key), cmp);
            keys.UnionWith(blookup.Select(p => p.Key));

            // A lookup's indexer returns an empty group for a key it lacks, never null.
            var join = from key in keys
                       let xa = alookup[key]
                       let xb = blookup[key]
                       select new { xa, xb, key };

            return join.Select(s => projection(s.xa, s.xb, s.key));
        }

        public static IEnumerable<TResult> FullOuterJoin<TA, TB, TKey, TResult>(
            this IEnumerable<TA> a, IEnumerable<TB> b,
            Func<TA, TKey> selectKeyA, Func<TB, TKey> selectKeyB,
            Func<TA, TB, TKey, TResult> projection,
            TA defaultA = default, TB defaultB = default,
            IEqualityComparer<TKey> cmp = null)
        {
            cmp = cmp ?? EqualityComparer<TKey>.Default;
            var alookup = a.ToLookup(selectKeyA, cmp);
            var blookup = b.ToLookup(selectKeyB, cmp);
            var keys = new HashSet<TKey>(alookup.Select(p => p.Key), cmp);
            keys.UnionWith(blookup.Select(p => p.Key));

            // Duplicate keys multiply: two a items and three b items with the same key give six
            // rows.
            var join = from key in keys
                       from xa in alookup[key].DefaultIfEmpty(defaultA)
                       from xb in blookup[key].DefaultIfEmpty(defaultB)
                       select new { xa, xb, key };

            return join.Select(s => projection(s.xa, s.xb, s.key));
        }
    }
}
