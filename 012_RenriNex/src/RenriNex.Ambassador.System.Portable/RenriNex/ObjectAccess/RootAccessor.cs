/*
 * Accessor for an empty path, ending the recursive path resolution by returning the object itself;
 * it is read-only.
 */
using System;

namespace RenriNex.ObjectAccess
{
    class RootAccessor : IAccessor
    {
        /// <summary>
        /// No lookup is made, so the value is exactly the object passed in.
        /// </summary>
        public object GetValue(object obj)
        {
            return obj;
        }

        public void SetValue(object obj, object value)
        {
            throw new NotImplementedException();
        }

        public Type GetReferenceType(object obj)
        {
            throw new NotImplementedException();
        }

        public bool IsReadOnly(object obj)
        {
            return true;
        }

        public string GetName()
        {
            throw new NotImplementedException();
        }
    }
}
