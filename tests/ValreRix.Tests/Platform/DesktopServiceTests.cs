using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using Xunit;

namespace ValreRix.Tests.Platform
{
    public class DesktopServiceTests
    {
        [Fact]
        public async Task DesktopMeldetSichAnErhältNachrichtenUndVerliertSeinenZustandBeimSchließen()
        {
            // wie SchuleHost: der Desktop-Helfer verbindet sich über /desktopsocket/* mit den Ids seiner Desktops
            var server = new RequestSocketServer();
            // The service hooks into the socket server's sessions. Opening a session whose payload
            // is a JSON array of desktop ids registers those ids.
            var desktops = new DesktopService(server, Path.GetTempPath());
            var desktopId = Guid.NewGuid();
            var session = server.ProcessRequestOpen(JsonConvert.SerializeObject(new[] { desktopId }), IPAddress.Loopback);
            Guid? geändert = null;
            // StateChanged carries the Guid of the desktop whose state was set.
            desktops.StateChanged += (s, e) => geändert = e.Guid;

            Assert.True(desktops.IsRegistered(desktopId));
            desktops.SetState(desktopId, new DesktopClientState { MachineName = "PC-Sekretariat" });
            Assert.Equal("PC-Sekretariat", desktops.GetClientState(desktopId).MachineName);
            Assert.Equal(desktopId, geändert);
            var fremd = Guid.NewGuid();
            // SetState for an id without an open session is dropped rather than stored.
            desktops.SetState(fremd, new DesktopClientState());
            Assert.Null(desktops.GetClientState(fremd)); // ein Desktop ohne Verbindung hat keinen Zustand

            desktops.Send(desktopId, new DesktopMessage(DesktopModuleDescription.PdfPrinter, "{\"Datei\":\"Liste.pdf\"}"));
            // Send queues the message on the desktop's session. The receive long poll returns it
            // as JSON, with the module name taken from the module description.
            var nachricht = JsonConvert.DeserializeObject<DesktopMessage>(await server.ProcessRequestReceiveAsync(session));
            Assert.Equal(("ValreRix.PdfPrinter", "{\"Datei\":\"Liste.pdf\"}"), (nachricht.ModuleName, nachricht.Message));

            // Closing the session unregisters its desktops and discards their state.
            server.ProcessRequestClose(session);
            Assert.False(desktops.IsRegistered(desktopId));
            Assert.Null(desktops.GetClientState(desktopId));
        }

    }
}
