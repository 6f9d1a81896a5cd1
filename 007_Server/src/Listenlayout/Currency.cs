namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Ein Geldbetrag: Eigenschaften dieses Typs werden als Währungsspalte (<see cref="ListenlayoutColumnType.Currency"/>) angezeigt.
    /// </summary>
    public struct Currency
    {
    }
}
