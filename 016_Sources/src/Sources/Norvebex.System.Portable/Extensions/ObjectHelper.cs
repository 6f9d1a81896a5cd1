/*
 * Extension helpers that check for null before touching an object or calling a callback, and
 * return a fallback instead of throwing.
 */
namespace System
{
    public static class ObjectHelper
    {
        public static int GetHashCodeSafe(this object obj)
        {
            if (obj == null)
            {
                // Null hashes to 0.
                return 0;
            }

            return obj.GetHashCode();
        }

        public static string ToStringSafe(this object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.ToString();
        }

        /// <summary>
        /// Returns func(obj), or defaultValue when obj is null. When T is a value type the null
        /// test never matches, so func always runs.
        /// </summary>
        public static S Safe<T, S>(this T obj, Func<T, S> func, S defaultValue = default)
        {
            if (obj != null)
            {
                return func.Invoke(obj);
            }

            return defaultValue;
        }

        public static void Safe<T>(this T obj, Action<T> action)
        {
            if (obj != null)
            {
                action.Invoke(obj);
            }
        }

        /// <summary>
        /// Runs action only when obj is a T, and returns obj unchanged either way so calls can be
        /// chained.
        /// </summary>
        public static object As<T>(this object obj, Action<T> action) where T : class
        {
            if (obj is T obj2)
            {
                action.Invoke(obj2);
            }

            return obj;
        }

        /// <summary>
        /// Returns null when obj is null or is not a T.
        /// </summary>
        public static T As<T>(this object obj) where T : class
        {
            if (obj is T result)
            {
                return result;
            }

            return default;
        }

        /// <summary>
        /// Returns def only for null. Non-null values such as 0 or an empty string are kept.
        /// </summary>
        public static T WithDefault<T>(this T obj, T def)
        {
            if (obj != null)
            {
                return obj;
            }

            return def;
        }
    }
}
