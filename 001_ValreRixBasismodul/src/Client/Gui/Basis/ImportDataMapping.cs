namespace RenriNex.ValreRix.Basismodul;

/// <summary>
/// Zuordnung der Werte einer Quellspalte zu den Werten eines Zielfelds (Stammdaten, Wahrheitswert, Geschlecht, ...).
/// </summary>
public class ImportDataMapping : ImportSourceTargetMapping
{
}
