/*
 * Extension methods that build value providers and bind a target to a source object by property
 * name, dotted path or a set of watched paths, accepting either strings or lambda expressions
 * converted to path strings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using RenriNex.ObjectAccess;

namespace RenriNex.Bind
{
    public static class ValueBindingHelper
    {
        public static ObjectAccess.IValueProvider BindProperty(this INotifyPropertyChanged obj, string propertyName)
        {
            return new ObjectAccess.PropertyValueProvider(obj, propertyName);
        }

        public static ObjectAccess.IValueProvider BindAction(this INotifyPropertyChanged obj, Action action)
        {
            return new ObjectAccess.ActionValueProvider(obj, action);
        }

        public static void ToSource(this ObjectAccess.IValueProvider target, object source, string path, params string[] paths)
        {
            // Chooses the provider by the form of the path. "Name" with no extra paths gives a
            // property provider and "Address.City" gives a path provider. "Items[].Name", a "*"
            // token or any further paths give a dependency provider that watches all of them.
            if (paths.Length == 0 && ObjectAccess.PropertyValueProvider.IsProperty(path))
            {
                // The binding object is not kept here; only the handlers it registers on both
                // providers refer to it.
                new ValueBinding(target, new ObjectAccess.PropertyValueProvider(source, path));
                return;
            }
            else if (paths.Length == 0 && ObjectAccess.PathValueProvider.IsPath(path))
            {
                new ValueBinding(target, new ObjectAccess.PathValueProvider(source, path));
                return;
            }

            // Union drops duplicates, so naming the first path again in paths watches it only
            // once.
            new ValueBinding(target, new ObjectAccess.DependencyValueProvider(source, (new[] { path }).Union(paths)));
        }

        public static ObjectAccess.IValueProvider BindProperty<T>(this T obj, Expression<Func<T, object>> expression) where T : INotifyPropertyChanged
        {
            return obj.BindProperty(expression.GetPropertyName());
        }

        public static void ToSource<T>(this ObjectAccess.IValueProvider target, T source, Expression<Func<T, object>> expression, params Expression<Func<T, object>>[] expressions)
        {
            target.ToSource(source, expression.GetPath(), expressions.Select(e => e.GetPath()).ToArray());
        }
    }
}
