namespace RenriNex.ValreRix.Administration;

/// <summary>
/// Läuft die Benutzer-Anwendung (Anmeldungen möglich) oder ist sie für Wartung angehalten?
/// </summary>
public enum UserServerStatus
{
    NotRunning,
    Running
}
