using System;

namespace RenriNex.ValreRix.Basismodul
{
    public enum ListenlayoutColumnType
    {
        Text,
        Bool,
        DateTime,
        Numeric,
        Currency
    }
}
