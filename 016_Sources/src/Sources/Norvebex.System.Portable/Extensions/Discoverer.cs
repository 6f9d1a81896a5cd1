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
                    var list =
                        RenriNex.Discovering.AssembliesProvider.AllAssemblies
                            .Where(assembly => assembly.FindAllAttributes<DiscoverableAttribute>().Any(att => att.Type == typeof(T)))
                            .SelectMany(assembly =>
                                            GetLoadableTypes(assembly).Where(type => typeof(Attribute).IsAssignableFrom(typeof(T)) ? type.FindAttribute<T>() != null
                                                                                                                          : type.IsClass && typeof(T).IsAssignableFrom(type)));

                    cache.Add(typeof(T), list.ToArray());
                }

                return cache[typeof(T)];
            }
        }

        /// <summary>
        /// The types of the assembly that can be loaded here (under Mono, types derived from WPF classes cannot).
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null && IsBaseLoadable(type));
            }
        }

        private static bool IsBaseLoadable(Type type)
        {
            try
            {
                return typeof(object).IsAssignableFrom(type);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static IDictionary<U, Type> Discover<T, U>(Func<Type, U> keySelector)
        {
            return Discover<T>().ToDictionary(keySelector);
        }
    }
}
