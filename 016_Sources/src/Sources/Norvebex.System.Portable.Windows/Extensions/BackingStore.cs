/*
 * Keeps property values in a dictionary keyed by property name, for an owner that routes its
 * getters and setters here. The name comes from a lambda through ExpressionHelper.GetPropertyName,
 * so Get(() => Name) reads the entry "Name". A name with no entry reads as the default value.
 * PropertyChanged is raised, with the owner as sender, only when a Set changes the value that Get
 * would return.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace System
{
    public class BackingStore
    {
        /// <summary>
        /// Used only as the sender of PropertyChanged.
        /// </summary>
        private readonly object item;
        /// <summary>
        /// Holds only values that differ from the default; a name that is absent means the default.
        /// </summary>
        private readonly Dictionary<string, object> dictProperties = new Dictionary<string, object>();

        public BackingStore(object item)
        {
            this.item = item;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public S Get<S>(Expression<Func<S>> expression)
        {
            string property = ExpressionHelper.GetPropertyName(expression);

            return (S)Get(property, GetDefaultValue<S>(property));
        }

        public void Set<S>(Expression<Func<S>> expression, S value)
        {
            string property = ExpressionHelper.GetPropertyName(expression);

            Set(property, value, GetDefaultValue<S>(property));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged.InvokeSafe(item, e);
        }

        private object Get(string propertyName, object defaultValue)
        {
            if (dictProperties.ContainsKey(propertyName))
            {
                return dictProperties[propertyName];
            }

            return defaultValue;
        }

        private void Set(string propertyName, object value, object defaultValue)
        {
            // Compares against the current value as Get sees it. Setting the same value, or
            // setting the default on a name that has no entry, therefore raises nothing.
            if (!Equals(Get(propertyName, defaultValue), value))
            {
                if (!dictProperties.ContainsKey(propertyName))
                {
                    dictProperties.Add(propertyName, value);
                }
                else if (!Equals(defaultValue, value))
                {
                    dictProperties[propertyName] = value;
                }
                else
                {
                    // Setting a name back to its default removes the entry, so every stored value
                    // still differs from the default.
                    dictProperties.Remove(propertyName);
                }

                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns default(S) for every name, for example 0 for int and null for reference types.
        /// </summary>
        private S GetDefaultValue<S>(string propertyName)
        {
            return default;
        }
    }
}
