/*
 * Provider bound to one named property. Its value and maximum length are read and written through
 * the property helpers, and ValueChanged is raised from the property's change notification.
 * Dispose removes that subscription.
 */
using System;
using System.Linq;

namespace RenriNex.ObjectAccess
{
	/**
 * IValueProvider für einen Namen einer Eigenschaft
 */
    public class PropertyValueProvider : IValueProvider, IDisposable
    {
        private readonly object obj;
        private readonly string propertyName;
        private readonly IDisposable valueChangedInstance;

        public static bool IsProperty(string s)
        {
            // Only a bare name qualifies; "A.B", "Items[]" and anything with "*" are rejected.
            return (new[] { ".", "[]", "*" }).All(token => !s.Contains(token));
        }

        public PropertyValueProvider(object obj, string propertyName)
        {
            this.obj = obj;
            this.propertyName = propertyName;

            this.valueChangedInstance = this.obj.AddPropertyChangedEventHandler(this.propertyName, (s, e) =>
            {
                this.ValueChanged.InvokeSafe(this);
            });
        }

        public void Dispose()
        {
            this.valueChangedInstance.Dispose();
        }

        public event EventHandler ValueChanged;

        public object Value
        {
            get { return this.obj.GetPropertyValue(this.propertyName); }
            set { this.obj.SetPropertyValue(this.propertyName, value); }
        }
        public int MaxLength
        {
            // Without a GetMaxLength method on the object this is 32768, and setting it is ignored
            // without a SetMaxLength method.
            get { return this.obj.GetPropertyMaxLength(this.propertyName); }
            set { this.obj.SetPropertyMaxLength(this.propertyName, value); }
        }
    }
}
