using System;

namespace RenriNex.ValreRix.Basismodul
{
    public enum ListenlayoutColumnType
    {
        /// <summary>
        /// Decimal and Numeric share the value 3, so both parse to the same value.
        /// </summary>
        Decimal = 3, // the grid's name of Numeric: placed so that ToString gives Numeric
        Text = 0,
        Bool,
        DateTime,
        /// <summary>
        /// Numeric follows DateTime and becomes 3. Inserting a member above it moves Numeric away
        /// from Decimal.
        /// </summary>
        Numeric,
        Currency
    }
}
