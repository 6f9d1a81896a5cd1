/*
 * Builds a column definition whose column type follows the CLR type of the value.
 */
using RenriNex.ObjectAccess;
using RenriNex.ValreRix.Basismodul;
using System;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public static class ListenlayoutDefinitionHelper
    {
        public static ListenlayoutColumnDefinition Create(string header, string path, string propertyName = null, Type type = null)
        {
            // Checks run in this order: bool, DateTime, numeric, Currency, else Text. Nullable
            // bool and DateTime count like their plain types, so typeof(DateTime?) yields a
            // DateTime column, and typeof(string) ends as Text if IsNumeric rejects it.
            if ((new[] { typeof(bool), typeof(bool?) }).Contains(type))
            {
                return new ListenlayoutColumnDefinition(header, path, propertyName, ListenlayoutColumnType.Bool);
            }
            else if ((new[] { typeof(DateTime), typeof(DateTime?) }).Contains(type))
            {
                return new ListenlayoutColumnDefinition(header, path, propertyName, ListenlayoutColumnType.DateTime);
            }
            else if (type.IsNumeric())
            {
                return new ListenlayoutColumnDefinition(header, path, propertyName, ListenlayoutColumnType.Numeric);
            }
            else if (type == typeof(Currency))
            {
                return new ListenlayoutColumnDefinition(header, path, propertyName, ListenlayoutColumnType.Currency);
            }
            return new ListenlayoutColumnDefinition(header, path, propertyName, ListenlayoutColumnType.Text);
        }
    }
}
