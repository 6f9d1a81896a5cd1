using System;
using System.Collections.Generic;

namespace RenriNex.Entities
{
    public static class ItemCollectionExtensions
    {
        /// <summary>
        /// The items, loaded now, as a collection of the context.
        /// </summary>
        public static ItemCollection<T> ToItemCollection<T>(this IEnumerable<T> items, ItemContext context)
            where T : ItemBase
        {
            return new ItemCollection<T>(context, items);
        }

        /// <summary>
        /// The items, loaded now, as a collection whose content can be overridden.
        /// </summary>
        public static IOverridableCollection<T> ToOverridable<T>(this IEnumerable<T> items)
        {
            return new OverridableCollection<T>(items);
        }

        /// <summary>
        /// Loads the source once, at its first enumeration, and then calls <paramref name="init"/> for each element.
        /// </summary>
        public static IEnumerable<T> ToLazy<T>(this IEnumerable<T> source, Action<T> init = null)
        {
            var loaded = new Lazy<List<T>>(() =>
            {
                var list = new List<T>(source);
                if (init != null)
                    list.ForEach(init);
                return list;
            });
            return LazyEnumerable.ToLazy(() => loaded.Value);
        }
    }
}
