namespace RenriNex.ValreRix.Basismodul;

/// <summary>
/// Zuordnung der Spalten der Importdatei zu den Feldern des Schülers.
/// </summary>
public class ImportColumnMapping : ImportSourceTargetMapping
{
    public override string GetName()
    {
        return "Spalten";
    }
}
