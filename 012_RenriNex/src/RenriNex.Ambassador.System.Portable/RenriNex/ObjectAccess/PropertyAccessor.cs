/*
 * Accessor for a single named property, forwarding reads, writes, type and read-only checks to the
 * property helpers.
 */
using System;

namespace RenriNex.ObjectAccess
{
    class PropertyAccessor : IAccessor
    {
        private readonly string propertyName;

        /// <summary>
        /// Matches a whole bare name like "Name" or a final ".Name" segment of a longer path.
        /// </summary>
        internal const string Pattern = @"^\w+$|\.\w+$";

        public PropertyAccessor(string propertyName)
        {
            // The leading dot from the path match is removed, so ".City" is stored as "City".
            this.propertyName = propertyName.StartsWith(".") ? propertyName.Substring(1) : propertyName;
        }

        public object GetValue(object obj)
        {
            return obj.GetPropertyValue(this.propertyName);
        }

        public void SetValue(object obj, object value)
        {
            obj.SetPropertyValue(this.propertyName, value);
        }

        public Type GetReferenceType(object obj)
        {
            return obj.GetPropertyType(this.propertyName);
        }

        public bool IsReadOnly(object obj)
        {
            return obj.IsPropertyReadOnly(this.propertyName);
        }

        public string GetName()
        {
            return propertyName;
        }
    }
}
