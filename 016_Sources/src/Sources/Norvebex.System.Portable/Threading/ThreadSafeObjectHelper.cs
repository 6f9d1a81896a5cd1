/*
 * Lets SafeWait return a value by storing the callback's result in a captured local. This works
 * only if SafeWait has run the callback before it returns, as LockThreadSafeObject does.
 */
namespace System
{
    public static class ThreadSafeObjectHelper
    {
        public static TResult SafeWait<TResult>(this IThreadSafeObject tso, Func<object, TResult> action)
        {
            TResult result = default;

            tso.SafeWait(obj => result = action(obj));

            return result;
        }

        public static TResult SafeWait<T, TResult>(this IThreadSafeObject<T> tso, Func<T, TResult> action)
        {
            TResult result = default;

            tso.SafeWait(obj => result = action(obj));

            return result;
        }
    }
}
