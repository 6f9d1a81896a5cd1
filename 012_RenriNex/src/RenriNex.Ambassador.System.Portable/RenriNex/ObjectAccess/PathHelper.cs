using System;
using System.Linq.Expressions;

namespace RenriNex.ObjectAccess
{
    /// <summary>
    /// Every call builds a new AccessorPath, so the path is resolved again each time. Only names
    /// joined by dots and numeric indexes like "[2]" are accepted. "[]" or "*" throw
    /// ArgumentException.
    /// </summary>
    public static class PathHelper
    {
        /**
        * @param obj is the object, that will be flooded with events
        * @param path the path that should be attended
        * @param eventHandler the event handler that should be invoked when a change occurs
        */
        public static IDisposable AddPathChangedEventHandler(this object obj, string path, EventHandler eventHandler)
        {
            // The returned instance holds the subscriptions. Dispose it to detach all handlers
            // along the path.
            return new PathChangedEventHandlerInstance(obj, path, eventHandler);
        }

        /**
        * Dig into the object and  retrieve the value. 
        * Path string consists of the name of nested properties separated by dots.
        * 
        * @param obj the object to dig into
        * @param path the path to traverse
        * 
        * @return null, if the object that should be dug is null
        */
        public static object GetPathValue(this object obj, string path)
        {
            return new AccessorPath(obj, path).GetValue();
        }

        /**
        * see GetPathValue(object, string)
        */
        public static T GetPathValue<T>(this object obj, string path)
        {
            // A mismatched type throws InvalidCastException. A null result cast to a value type T
            // throws NullReferenceException.
            return (T)obj.GetPathValue(path);
        }

        public static object GetPathValue<T>(this T obj, Expression<Func<T, object>> expression)
        {
            return obj.GetPathValue(expression.GetPath());
        }

        /**
        * @param obj the object to dig into
        * @param path the path to traverse
        * 
        * @return typeof(object) if the object that should be dug is null, null if the property is unknown, the type otherwise
        */
        public static Type GetPathType(this object obj, string path)
        {
            return new AccessorPath(obj, path).GetReferenceType();
        }

        public static Type GetPathType<T>(this T obj, Expression<Func<T, object>> expression)
        {
            return obj.GetPathType(expression.GetPath());
        }

        public static void SetPathValue(this object obj, string path, object value)
        {
            // This does nothing when any object before the last segment is null.
            new AccessorPath(obj, path).SetValue(value);
        }

        public static void SetPathValue<T>(this T obj, Expression<Func<T, object>> expression, object value)
        {
            obj.SetPathValue(expression.GetPath(), value);
        }

        public static bool IsPathReadOnly(this object obj, string path)
        {
            return new AccessorPath(obj, path).IsReadOnly();
        }

        public static bool IsPathReadOnly<T>(this T obj, Expression<Func<T, object>> expression)
        {
            return obj.IsPathReadOnly(expression.GetPath());
        }

        public static object GetPathHeadValue(this object obj, string path)
        {
            // For "A.B" this returns obj.A.
            return new AccessorPath(obj, path).GetHeadValue();
        }

        /**
        * @return value of the path without its last element or, if the path is empty, 'obj'
        */
        public static T GetPathHeadValue<T>(this object obj, string path)
        {
            return (T)obj.GetPathHeadValue(path);
        }

        public static string GetPathTailPropertyName(this object obj, string path)
        {
            // For "A.B" this returns "B".
            return new AccessorPath(obj, path).GetTailPropertyName();
        }
    }
}
