namespace RenriNex.Remoting.Server
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Factory für die Remoting-Wurzel.
    /// </summary>
    public interface IRemoteRootFactory
    {
        /// <summary>
        /// Erzeugt eine Remoting-Wurzel
        /// </summary>
        /// <param name="messageQueue">Meldungsverarbeitung</param>
        /// <param name="args">Argumente</param>
        /// <returns>Remoting-Wurzel</returns>
        IRemoteRoot Create(MessageQueue messageQueue, Dictionary<string, string> args);

        /// <summary>
        /// Abmelden angefordert
        /// </summary>
        event EventHandler LogoutRequested;
    }
}
