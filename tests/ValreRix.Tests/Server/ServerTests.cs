using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Administration;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Configurator;
using ValreRix.ServerCore;
using ValreRix.ServerCore.Controllers;
using Xunit;

namespace ValreRix.Tests.Server
{
    // runs alone: creating two NHibernate factories at the same time (015) races (see report), and the Basismodul/Entities tests create theirs in parallel
    [CollectionDefinition("Server", DisableParallelization = true)]
    public class ServerCollection { }

    [Collection("Server")]
    public class ServerTests
    {
        /// <summary>config.xml-Inhalt für eine neue Datenbank auf dem Firebird-Server der Tests (Entities/firebird-setup.sh)</summary>
        public static Config CreateConfig() => ConfigControl.ConvertNetworkConfig(new NetworkConfig
        {
            Server = Environment.GetEnvironmentVariable("VALRERIX_FB_SERVER") ?? "localhost",
            Port = 3050,
            Alias = Path.Combine(Environment.GetEnvironmentVariable("VALRERIX_FB_DATA") ?? "/var/lib/firebird/3.0/data", $"valrerix-server-{Guid.NewGuid():N}.fdb"),
            DbUser = "SYSDBA",
            DbPassword = Environment.GetEnvironmentVariable("VALRERIX_FB_PASSWORD")
                ?? Regex.Match(File.ReadAllText("/etc/firebird/3.0/SYSDBA.password"), "ISC_PASSWORD=\"?([^\"\\n]*)").Groups[1].Value
        });

        public static void DropDatabase(Config config)
        {
            FbConnection.ClearAllPools();
            FbConnection.DropDatabase($"User={config.DbNetworkUser};Password={config.DbNetworkPassword};DataSource={config.DbNetworkServer};Port={config.DbNetworkPort};Database={config.DbNetworkAlias}");
        }

        [Fact]
        public void AutosicherungWirdÜberDieAdministrationWiederhergestellt()
        {
            var config = CreateConfig();
            var serverState = new SchuleServerState(new ServerCommandLineOptions(), config);
            IAdminServerState admin = serverState;
            var persistenceService = serverState.ConfigurationService.CreatePersistenceServiceFactory().CreatePersistenceService(null);
            var suffix = Guid.NewGuid().ToString("N");
            string sicherung = null;
            try
            {
                using (var context = persistenceService.CreateContext(null))
                {
                    context.Create<Schule>().Schulname = "Grundschule am Bach";
                    context.Save();
                }

                serverState.ConfigurationService.BackupService.Autobackup(suffix);
                sicherung = admin.GetAutoBackups().Single(f => f.Contains(suffix));

                using (var context = persistenceService.CreateContext(null))
                {
                    using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
                        transaction.Query<Schule>().Single().Schulname = "Geändert";
                    context.Save();
                }

                admin.Restore(sicherung);

                using (var context = persistenceService.CreateContext(null))
                using (var transaction = context.BeginTransaction(IsolationLevel.ReadCommitted))
                    Assert.Equal("Grundschule am Bach", transaction.Query<Schule>().Single().Schulname);
            }
            finally
            {
                if (sicherung != null) File.Delete(sicherung);
                DropDatabase(config);
            }
        }

        [Fact]
        public void AnmeldungPrüftDasPasswortGegenSeinenGesalzenenHash()
        {
            var config = CreateConfig();
            var serverState = new SchuleServerState(new ServerCommandLineOptions(), config);
            var persistenceService = serverState.ConfigurationService.CreatePersistenceServiceFactory().CreatePersistenceService(null);
            try
            {
                using (var context = persistenceService.CreateContext(null))
                {
                    // zwei Benutzer mit demselben Passwort, einer mit dem ungesalzenen SHA-256-Hash einer älteren Datenbank
                    var lehrer = context.Create<User>();
                    lehrer.UserName = "lehrer";
                    lehrer.Password = "geheim";
                    var sekretariat = context.Create<User>();
                    sekretariat.UserName = "sekretariat";
                    sekretariat.Password = "geheim";
                    Assert.NotEqual(lehrer.PasswordHash, sekretariat.PasswordHash);
                    var älter = context.Create<User>();
                    älter.UserName = "älter";
                    älter.PasswordHash = Convert.ToBase64String(System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes("geheim")));
                    context.Save();
                }

                Assert.NotNull(UserService.Authenticate(serverState.ConfigurationService, "Lehrer", "geheim", out var authError));
                Assert.Null(UserService.Authenticate(serverState.ConfigurationService, "lehrer", "falsch", out authError));
                Assert.Equal("Benutzername oder Passwort ist falsch.", authError);
                Assert.NotNull(UserService.Authenticate(serverState.ConfigurationService, "älter", "geheim", out authError));
            }
            finally
            {
                DropDatabase(config);
            }
        }

        [Fact]
        public void DesktopClientUndPdfDruckerMeldenIhrenZustandÜberDieDesktopRouten()
        {
            var sockets = new RequestSocketServer();
            var desktopService = new DesktopService(sockets, Path.GetTempPath());

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using (var host = new WebHostBuilder()
                .UseKestrel(o => o.Listen(IPAddress.Loopback, port))
                .ConfigureServices(services => services.AddSingleton(desktopService).AddSingleton<Func<Type, RequestSocketServer>>(type => sockets)
                    .AddSingleton<Microsoft.AspNetCore.Http.IHttpContextAccessor, Microsoft.AspNetCore.Http.HttpContextAccessor>().AddMvc(o => o.Filters.Add<PlainTextExceptionFilterAttribute>()).AddApplicationPart(typeof(DesktopController).Assembly))
                .Configure(app => app.UseMvc())
                .Build())
            {
                host.Start();
                var client = new WebClient { BaseAddress = $"http://127.0.0.1:{port}", Encoding = System.Text.Encoding.UTF8 };
                var desktopId = Guid.NewGuid();

                // der Desktop-Client meldet sich mit seinen Desktop-Ids an (/desktopsocket/open), dann seinen Zustand
                client.UploadString("/desktopsocket/open", JsonConvert.SerializeObject(new[] { desktopId }));
                client.UploadString("/desktop/state", JsonConvert.SerializeObject(new DesktopClientState { DesktopIds = new[] { desktopId }, MachineName = "PC-Sekretariat" }));

                Assert.Equal("PC-Sekretariat", desktopService.GetClientState(desktopId).MachineName);
                Assert.Equal("", client.DownloadString("/desktop/updateurlifnecessary/" + DesktopConfiguration.CurrentApiVersion));
                Assert.Equal("/Desktop/ValreRix.Desktop.exe", client.DownloadString("/desktop/updateurlifnecessary/17.1.0.0"));

                // der PDF-Drucker (ValreRix.PdfPrinter) meldet den Zustand seiner Instanz und ihr Ende, auf die DesktopDialogModel wartet
                var instanceId = Guid.NewGuid();
                DialogResultEventArgs geschlossen = null;
                desktopService.InstanceClosed += (s, e) => geschlossen = e;
                client.UploadString($"/desktop/instance/{instanceId}/state", JsonConvert.SerializeObject(new DesktopInstanceState { Phase = DesktopInstancePhase.DownloadData, DownloadProgressPercentage = 40 }));
                Assert.Equal((DesktopInstancePhase.DownloadData, (int?)40), (desktopService.GetInstanceState(instanceId).Phase, desktopService.GetInstanceState(instanceId).DownloadProgressPercentage));
                client.UploadString($"/desktop/instance/{instanceId}/close", "true");
                Assert.Equal((instanceId, (bool?)true), (geschlossen.Guid, geschlossen.DialogResult));
                Assert.Null(desktopService.GetInstanceState(instanceId));
            }
        }
    }
}
