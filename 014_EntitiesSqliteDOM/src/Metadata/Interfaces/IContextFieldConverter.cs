/*
 * Converts member values to and from database values using the item context and a string
 * parameter, and maps a property name to its column name.
 */
using System;

namespace RenriNex.Entities
{
    public interface IContextFieldConverter
    {
        object ConvertToDbValue( object value, ItemContext context, string parameter );
        object ConvertFromDbValue( object dbValue, ItemContext context, string parameter );
        string GetColumnName( string propName );
        Type ValueType { get; }
        Type DataColumnType { get; }
        int StandardLength { get; }
    }
}
