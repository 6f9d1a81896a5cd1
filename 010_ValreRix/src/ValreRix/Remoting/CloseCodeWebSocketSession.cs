/*
 * Wraps a socket session so that application close codes travel inside messages. Text messages are
 * sent with a "m;" prefix. Close first sends "c;code;message" and then closes the underlying
 * socket with the normal code 1000, so the peer still receives the application code. Events are
 * forwarded with this wrapper as sender, and binary sends pass through unchanged.
 */
using System;
using System.Net;
using RenriNex.Remoting.Server;

namespace RenriNex.Ambassador.Remoting {
  public class CloseCodeWebSocketSession :  ISocketServerSession {
    public event EventHandler<ValueEventArgs<string>> MessageReceived;
    public event EventHandler<ValueEventArgs<SocketSessionCloseReason>> Closed;
    public event EventHandler IsOfflineChanged;

    public bool IsOffline {
      get { return session.IsOffline; }
    }

    public IPAddress IPAddress {
      get { return session.IPAddress; }
    }

    public void Send(string message) {
      session.Send("m;" + message);
    }

    public void Send(byte[] data, int offset, int length) {
      session.Send(data, offset, length);
    }

    public void Close(int code, string message = "") {
      // For example, code 3002 with message "x" is sent as "c;3002;x".
      session.Send("c;" + code + ";" + message);
      session.Close(1000, "");
    }

    private readonly ISocketServerSession session;

    public CloseCodeWebSocketSession(ISocketServerSession session) {
      this.session = session;
      session.MessageReceived += (sender, e) => MessageReceived.InvokeSafe(this, new ValueEventArgs<string>(e.Value));
      session.Closed += (sender, e) => Closed.InvokeSafe(this, new ValueEventArgs<SocketSessionCloseReason>(e.Value));
      session.IsOfflineChanged += (sender, e) => IsOfflineChanged.InvokeSafe(this);
    }
  }
}
