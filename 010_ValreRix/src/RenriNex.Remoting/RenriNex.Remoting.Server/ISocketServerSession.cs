using System;
using System.Net;

namespace RenriNex.Remoting.Server
{
    public interface ISocketServerSession
    {
        event EventHandler<ValueEventArgs<string>> MessageReceived;
        event EventHandler<ValueEventArgs<SocketSessionCloseReason>> Closed;
        event EventHandler IsOfflineChanged;

        bool IsOffline { get; }
        IPAddress IPAddress { get; }

        void Send(string message);

        void Send(byte[] data, int offset, int length);

        void Close(int code = 1000, string message = "");
    }
}
