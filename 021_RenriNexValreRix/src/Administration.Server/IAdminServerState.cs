using System;
using System.Collections.Generic;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Administration;

/// <summary>
/// Zustand des Servers, wie ihn die Administration sieht und steuert (implementiert vom Server: SchuleServerState).
/// </summary>
public interface IAdminServerState
{
    /// <summary>Sitzungen der Benutzer-Anwendung</summary>
    BrowserSessionCollection BrowserSessions { get; }

    UserServerStatus UserServerStatus { get; }

    event EventHandler UserServerStatusChanged;

    RenriNex.ValreRix.Basismodul.Update Update { get; }

    DisposedObjectCollectionProvider MemoryState { get; }

    void RequestShutdown();

    void StartUserServer();

    IEnumerable<string> GetAutoBackups();

    void Backup(string fileName);

    void Restore(string fileName);
}
