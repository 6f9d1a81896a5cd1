namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Anwendungsschnittstelle auf dem Server.
    /// </summary>
    public interface IApp
    {
        /// <summary>
        /// Erstellt eine Reiter-Session
        /// </summary>
        /// <param name="socketSession">Socket-Session</param>
        /// <param name="initCommand">Init-Command</param>
        void CreateTabSession(ISocketServerSession socketSession, InitCommand initCommand);

        /// <summary>
        /// Alle Reiter-Session schließen
        /// </summary>
        /// <param name="closeCode">Close-Code</param>
        /// <param name="message">Nachricht</param>
        void CloseAll(int closeCode, string message);
    }
}
