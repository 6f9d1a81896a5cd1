/*
 * Event data for a newly opened session, holding the session itself and the init message text
 * received with the open request; both are fixed at construction.
 */
namespace RenriNex.Remoting.Server
{
    using System;

    public class SocketSessionCreatedEventArgs : EventArgs
    {
        private readonly ISocketServerSession session;
        private readonly string initMessage;

        public SocketSessionCreatedEventArgs(ISocketServerSession session, string initMessage)
        {
            this.session = session;
            this.initMessage = initMessage;
        }

        public ISocketServerSession Session
        {
            get
            {
                return this.session;
            }
        }

        public string InitMessage
        {
            get
            {
                return this.initMessage;
            }
        }
    }
}
