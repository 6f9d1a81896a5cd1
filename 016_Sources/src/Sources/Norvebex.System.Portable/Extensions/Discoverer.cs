/*
 * Finds types in the assemblies from AssembliesProvider that carry a DiscoverableAttribute naming
 * T. If T is an attribute type, a type qualifies by carrying T itself. Otherwise a type must be a
 * class assignable to T. The result for each T is computed once and stored in a static dictionary
 * under a lock, so assemblies supplied later are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System
{
    public class Discoverer
    {
        private static readonly Dictionary<Type, Type[]> cache = new Dictionary<Type, Type[]>();

        public static IEnumerable<Type> Discover<T>()
        {
            lock (cache)
            {
                if (!cache.ContainsKey(typeof(T)))
                {
                    // The ToArray below runs the query while the lock is held, so the cached array
                    // is complete before other callers read it.
                    var list =
                        RenriNex.Discovering.AssembliesProvider.AllAssemblies
                            .Where(assembly => assembly.FindAllAttributes<DiscoverableAttribute>().Any(att => att.Type == typeof(T)))
                            .SelectMany(assembly =>
                                            GetLoadableTypes(assembly).Where(type => typeof(Attribute).IsAssignableFrom(typeof(T)) ? type.FindAttribute<T>() != null
                                                                                                                          : type.IsClass && IsAssignableFrom(typeof(T), type)));

                    cache.Add(typeof(T), list.ToArray());
                }

                return cache[typeof(T)];
            }
        }

        // Ein Typ, der sich nicht laden lässt (z.B. mit WPF-Feldern unter Mono), passt nicht
        private static bool IsAssignableFrom(Type type, Type candidate)
        {
            try
            {
                return type.IsAssignableFrom(candidate);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// An assembly that loads only partly still yields the types that did load. The exception
        /// reports failed entries as null, and those are filtered out.
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }

        /// <summary>
        /// ToDictionary throws ArgumentException if two discovered types map to the same key.
        /// </summary>
        public static IDictionary<U, Type> Discover<T, U>(Func<Type, U> keySelector)
        {
            return Discover<T>().ToDictionary(keySelector);
        }
    }
}
