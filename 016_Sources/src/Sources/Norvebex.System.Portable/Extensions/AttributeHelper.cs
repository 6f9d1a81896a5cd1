/*
 * Extension methods that read custom attributes from members and assemblies. They return either
 * the first match or all matches, cast to the requested type.
 */
using System.Collections.Generic;
using System.Reflection;

namespace System
{
    public static class AttributeHelper
    {
        public static T FindAttribute<T>(this MemberInfo memberInfo, bool inherit) where T : Attribute
        {
            // Members named Item, the default name C# gives indexers, are skipped and yield null
            // whatever attributes they carry.
            if (memberInfo.Name == "Item")
            {
                return null;
            }

            // Attribute.GetCustomAttribute throws AmbiguousMatchException when several attributes
            // of type T are present.
            return (T)Attribute.GetCustomAttribute(memberInfo, typeof(T), inherit);
        }

        /// <summary>
        /// Unlike the overload above, this ignores inherited attributes and returns the first match
        /// when several exist. With no match it returns default(T).
        /// </summary>
        public static T FindAttribute<T>(this MemberInfo memberInfo)
        {
            object[] list = memberInfo.GetCustomAttributes(typeof(T), false);

            if (list.Length > 0)
            {
                return (T)list[0];
            }

            return default;
        }

        /// <summary>
        /// Returns an empty array, not null, when nothing matches. Inherited attributes are not
        /// included.
        /// </summary>
        public static T[] FindAllAttributes<T>(this MemberInfo memberInfo)
        {
            List<T> result = new List<T>();

            foreach (object item in memberInfo.GetCustomAttributes(typeof(T), false))
            {
                result.Add((T)item);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Applies the same first-match rule to attributes declared on the assembly.
        /// </summary>
        public static T FindAttribute<T>(this Assembly assembly)
        {
            object[] list = assembly.GetCustomAttributes(typeof(T), false);

            if (list.Length > 0)
            {
                return (T)list[0];
            }

            return default;
        }

        public static T[] FindAllAttributes<T>(this Assembly assembly)
        {
            List<T> result = new List<T>();

            foreach (object item in assembly.GetCustomAttributes(typeof(T), false))
            {
                result.Add((T)item);
            }

            return result.ToArray();
        }
    }
}
