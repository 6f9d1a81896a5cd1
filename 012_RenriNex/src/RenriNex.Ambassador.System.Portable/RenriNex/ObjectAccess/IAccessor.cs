using System;

namespace RenriNex.ObjectAccess
{
    interface IAccessor
    {
        object GetValue(object obj);

        void SetValue(object obj, object value);

        Type GetReferenceType(object obj);

        bool IsReadOnly(object obj);

        string GetName();
    }
}
