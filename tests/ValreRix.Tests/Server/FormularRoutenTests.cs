using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Basismodul;
using RenriNex.ValreRix.Platform;
using ValreRix.ServerCore;
using ValreRix.ServerCore.Controllers;
using ValreRix.Tests.Basismodul;
using ValreRix.Tests.Server007;
using Xunit;

namespace ValreRix.Tests.Server
{
    /// <summary>The token-protected routes (FormularController, LoggingController) and /download, in-process, with the app token of this process.</summary>
    [Collection("Server")]
    public class FormularRoutenTests : IClassFixture<BasismodulDatenbank>
    {
        /// <summary>
        /// A class fixture, so the database is shared by all tests in this class.
        /// </summary>
        private readonly BasismodulDatenbank db;

        public FormularRoutenTests(BasismodulDatenbank db)
        {
            this.db = db;
        }

        [Fact]
        public void RoutenAntwortenMitDemAppToken()
        {
            new AppServer(new RequestSocketServer()); // as SchuleHost: sets the AssembliesProvider that ServerRepository needs
            var mandant = new FormularServiceTests(db); // the tenant's database, as SchuleServerState's ConfigurationService hands it
            var id = mandant.SchülerMitBriefbogen();
            var formularService = new FormularService(mandant, mandant);
            // Port 0 lets the OS pick a free port. Stopping the listener releases it for Kestrel.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string geloggt = null;
            // Keeps only the message of the exception the server logs.
            EventHandler<ValueEventArgs<Exception>> log = (sender, e) => geloggt = e.Value.Message;

            // Hosts the controllers of the ServerCore assembly in-process, with the
            // FormularService they take as a singleton.
            using (var host = new WebHostBuilder()
                .UseKestrel(o => o.Listen(IPAddress.Loopback, port))
                .ConfigureServices(services => services.AddSingleton(formularService)
                    .AddMvc(o => o.Filters.Add<PlainTextExceptionFilterAttribute>()).AddApplicationPart(typeof(FormularController).Assembly))
                .Configure(app => app.UseMvc())
                .Build())
            {
                host.Start();
                var client = new WebClient { BaseAddress = $"http://127.0.0.1:{port}", Encoding = System.Text.Encoding.UTF8 };
                // one school: the editor sends no MandantId (the session's BasisItemContext.MandantId is null)
                var query = $"?Token={AppToken.Guid}&IsSystem=false&Definition={SchülerBewegungFormularDefinition.Name}&Name=Elternbrief&EmpfaengerIds={id}";

                // The order matters: the list and getformular need the stored form, and attach
                // needs the editor data getformular returns.
                client.UploadString("/api/putformular" + query, "PUT", JsonConvert.SerializeObject(FormularServiceTests.Elternbrief()));
                Assert.Contains("\"Elternbrief\"", client.DownloadString("/api/geteigeneformulare" + query));
                var data = JObject.Parse(client.DownloadString("/api/getformular" + query)); // FormularEditorData
                // The data source has exactly one row, which holds the recipient's values.
                Assert.Contains("Mia", data["DataSource"]["Cells"].Single().Values<string>());
                client.UploadString("/api/attachformular" + query, "PUT", data["Formular"].ToString());
                using (var context = mandant.CreatePersistenceServiceFactory().CreatePersistenceService().CreateContext())
                using (var tx = context.BeginTransaction(IsolationLevel.ReadCommitted))
                    Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(tx.Query<Anhang>().Single(a => a.Titel == "Elternbrief").FileSource, 0, 4));

                var fenster = Guid.NewGuid();
                Guid? geschlossen = null;
                formularService.WindowClosed += (sender, e) => geschlossen = e.Guid;
                // Window state is kept per window id. Closing removes it and raises WindowClosed
                // with that id.
                client.UploadString($"/api/window/{fenster}/state", JsonConvert.SerializeObject(new FormularClientEditorWindowState { Error = "kein Word" }));
                Assert.Equal("kein Word", formularService.GetWindowState(fenster).Error);
                client.UploadString($"/api/window/{fenster}/close", "");
                Assert.Null(formularService.GetWindowState(fenster));
                Assert.Equal(fenster, geschlossen);

                // ExceptionThrown is static, so the handler is removed in finally to keep it from
                // catching exceptions from other tests.
                ServerRepository.ExceptionThrown += log;
                try
                {
                    client.UploadString("/api/logexception?Token=" + AppToken.Guid, "PUT", "Fehler im Formulareditor");
                }
                finally
                {
                    ServerRepository.ExceptionThrown -= log;
                }
                Assert.Contains("Fehler im Formulareditor", geloggt);

                var besitzer = new DisposableObject(); // e.g. the view model offering the download
                // The download is tied to its owner. After the owner is disposed, the same query
                // returns 404.
                var download = DownloadService.Instance.Register(new BinaryData(besitzer, new byte[] { 1, 2, 3 }, "application/pdf", "Elternbrief.pdf"));
                Assert.Equal(new byte[] { 1, 2, 3 }, client.DownloadData("/download?query=" + download));
                Assert.Equal("application/pdf", client.ResponseHeaders["Content-Type"]);
                besitzer.Dispose(); // the download ends with its owner
                // WebClient throws on 404, so the status is read from the exception's response.
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)Assert.Throws<WebException>(() => client.DownloadData("/download?query=" + download)).Response).StatusCode);
            }
        }
    }
}
