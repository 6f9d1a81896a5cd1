namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Befehlszeilen-Optionen für das automatische Update (implementiert von den Optionen des Servers).
    /// </summary>
    public interface IAutoUpdateCommandLineOptions
    {
        /// <summary>Adresse des Update-Servers; leer: die Vorgabe</summary>
        string UpdateUrl { get; }
    }
}
