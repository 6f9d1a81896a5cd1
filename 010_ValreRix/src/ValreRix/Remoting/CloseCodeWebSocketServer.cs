/*
 * Decorates a socket server so that each session it creates is wrapped in a
 * CloseCodeWebSocketSession. SessionCreated is then re-raised with the same init message.
 */
using System;
using RenriNex.Remoting.Server;

namespace RenriNex.Ambassador.Remoting {
  public class CloseCodeWebSocketServer : ISocketServer {
    private readonly ISocketServer server;

    public CloseCodeWebSocketServer(ISocketServer server) {
      this.server = server;
      server.SessionCreated += (sender, e) => SessionCreated.InvokeSafe(this, new SocketSessionCreatedEventArgs(new CloseCodeWebSocketSession(e.Session), e.InitMessage));
    }

    public event EventHandler<SocketSessionCreatedEventArgs> SessionCreated;
  }
}
