namespace RenriNex.Remoting.Server
{
    using System;

    /// <summary>
    /// Interface für Sockets
    /// </summary>
    public interface ISocketServer
    {
        /// <summary>
        /// Sitzung erzeugt
        /// </summary>
        event EventHandler<SocketSessionCreatedEventArgs> SessionCreated;
    }
}
