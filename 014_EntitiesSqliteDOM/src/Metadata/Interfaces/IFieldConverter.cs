/*
 * Converts a member value to and from its database form, and exposes the value type, column type,
 * standard prefix and standard length.
 */
using System;

namespace RenriNex.Entities
{
    public interface IFieldConverter
    {
        Type ValueType { get; }
        Type DataColumnType { get; }
        string StandardPrefix { get; }
        int StandardLength { get; }

        object ConvertToDbValue( object value );
        object ConvertFromDbValue( object dbValue );
    }
}
