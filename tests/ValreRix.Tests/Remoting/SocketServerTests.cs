using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RenriNex.Ambassador.Remoting;
using RenriNex.Remoting.Server;
using Xunit;

namespace ValreRix.Tests.Remoting
{
    // Der Socket-Server hinter /remoting/* und /desktopsocket/*: RequestSocketServer, für den Client in CloseCodeWebSocketServer gehüllt
    public class SocketServerTests
    {
        internal static (RequestSocketServer, Func<ISocketServerSession>) Server()
        {
            var requests = new RequestSocketServer();
            ISocketServerSession session = null;
            // SessionCreated fires during ProcessRequestOpen, so session() returns null until a
            // session has been opened.
            new CloseCodeWebSocketServer(requests).SessionCreated += (s, e) => session = e.Session;
            return (requests, () => session);
        }

        [Fact]
        public async Task SitzungEmpfängtSendetUndSchließtMitCloseCode()
        {
            var (server, session) = Server();
            var id = server.ProcessRequestOpen("{}", IPAddress.Loopback);
            string empfangen = null;
            session().MessageReceived += (s, e) => empfangen = e.Value;

            // A send from the client reaches MessageReceived before ProcessRequestSend returns.
            server.ProcessRequestSend(id, "[]");
            Assert.Equal("[]", empfangen);

            var warten = server.ProcessRequestReceiveAsync(id);
            Assert.False(warten.IsCompleted); // long poll: wartet auf eine Nachricht
            session().Send("hallo");
            // Replies are prefixed "m;" for messages and "c;code;reason" for a close.
            Assert.Equal("m;hallo", await warten);

            session().Close(3002, "Passwort falsch");
            Assert.Equal("c;3002;Passwort falsch", await server.ProcessRequestReceiveAsync(id));
            // Once the close reply has been delivered, further receives throw
            // SessionClosedException. After ProcessRequestClose the id is unknown altogether.
            await Assert.ThrowsAsync<RequestSocketServer.SessionClosedException>(() => server.ProcessRequestReceiveAsync(id));

            server.ProcessRequestClose(id);
            Assert.Throws<RequestSocketServer.SessionNotFoundException>(() => server.ProcessRequestSend(id, "[]"));
        }
    }

    /// <summary>
    /// These slow timeout tests sit in their own classes; xUnit runs separate classes in parallel
    /// by default, so the waits overlap instead of adding up.
    /// </summary>
    public class SocketServerTimeoutTests
    {
        [Fact]
        public async Task ReceiveOhneNachrichtAntwortetNachZwanzigSekundenLeer()
        {
            var (server, _) = SocketServerTests.Server();
            var id = server.ProcessRequestOpen("{}", IPAddress.Loopback);

            var warten = server.ProcessRequestReceiveAsync(id);
            // The long poll must end by itself, with null, before the 30-second guard.
            Assert.Same(warten, await Task.WhenAny(warten, Task.Delay(TimeSpan.FromSeconds(30))));
            Assert.Null(await warten);
        }
    }

    public class SocketServerDropTests
    {
        [Fact]
        public void SitzungOhneReceiveWirdNachIhremTimeoutVerworfen()
        {
            var (server, session) = SocketServerTests.Server();
            var id = server.ProcessRequestOpen("{}", IPAddress.Loopback);
            var geschlossen = new ManualResetEventSlim();
            session().Closed += (s, e) => geschlossen.Set();

            // A session that never polls is closed by the server within 75 seconds. The short
            // pause lets the server finish removing the id before it is probed.
            Assert.True(geschlossen.Wait(TimeSpan.FromSeconds(75)));
            Thread.Sleep(100);
            Assert.Throws<RequestSocketServer.SessionNotFoundException>(() => server.ProcessRequestSend(id, "[]"));
        }
    }
}
