/*
 * Extension helpers for raising events and for comparing property names taken from lambdas. Each
 * raise helper gets the delegate as a parameter and calls it through ?., so nothing happens when
 * there are no subscribers.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace System
{
    public static class SafeHelper
    {
        /// <summary>
        /// Compares names only; the declaring type is not checked. "Name".EqualsPropertyName(()
        /// =&gt; Name) is true. Value-type properties also work because GetPropertyName unwraps the
        /// boxing conversion.
        /// </summary>
        public static bool EqualsPropertyName(this string propertyName, Expression<Func<object>> expression)
        {
            return ExpressionHelper.GetPropertyName(expression) == propertyName;
        }

        public static void InvokeSafe<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            EventHandler<T> temp = handler;
            temp?.Invoke(sender, e);
        }

        /// <summary>
        /// Passes EventArgs.Empty as the event data.
        /// </summary>
        public static void InvokeSafe(this EventHandler handler, object sender)
        {
            EventHandler temp = handler;
            temp?.Invoke(sender, EventArgs.Empty);
        }

        public static void InvokeSafe(this PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler temp = handler;
            temp?.Invoke(sender, e);
        }

        public static void InvokeSafe(this System.Collections.Specialized.NotifyCollectionChangedEventHandler handler, object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            System.Collections.Specialized.NotifyCollectionChangedEventHandler temp = handler;
            temp?.Invoke(sender, e);
        }

        /// <summary>
        /// Builds the event args from the member named in the lambda, so () =&gt; Count raises with
        /// "Count".
        /// </summary>
        public static void Raise<T>(this PropertyChangedEventHandler handler, object sender, Expression<Func<T>> expression)
        {
            PropertyChangedEventHandler temp = handler;
            temp?.Invoke(sender, new PropertyChangedEventArgs(ExpressionHelper.GetPropertyName(expression)));
        }
    }
}
