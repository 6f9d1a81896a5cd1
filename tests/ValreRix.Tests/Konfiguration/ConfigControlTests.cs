using System;
using System.IO;
using System.Linq;
using ValreRix.Configurator;
using Xunit;

namespace ValreRix.Tests.Konfiguration
{
    public class ConfigControlTests
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own directory and the
        /// "config-*.xml" search sees only backups this test wrote.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vrx-config-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void WriteConfigSichertDieAlteDateiUndReadConfigLiestDieNeue()
        {
            // der Dateiname der Sicherung trägt das Datum in deutscher Schreibweise
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            var fileName = Path.Combine(dir, "config.xml");
            var config = ConfigControl.DefaultConfig();
            Assert.True(config.ServerHttpServer);
            Assert.Equal(80, config.ServerListenHttpPort);
            Assert.Equal(443, config.ServerListenHttpsPort);
            Assert.Equal(DbTypes.Local, config.DbType);

            ConfigControl.WriteConfig(fileName, config);
            config.ServerListenHttpPort = 8080;
            config.AutoBackupTime = "22:30";
            ConfigControl.WriteConfig(fileName, config);

            // Single() needs exactly one backup: the first write had no existing file to back up,
            // so only the second write produced one, holding port 80.
            var backup = Directory.GetFiles(dir, "config-*.xml").Single();
            Assert.Equal(80, ConfigControl.ReadConfig(backup).ServerListenHttpPort);
            var gelesen = ConfigControl.ReadConfig(fileName);
            Assert.Equal(8080, gelesen.ServerListenHttpPort);
            Assert.Equal("22:30", gelesen.AutoBackupTime);
            // The URL is built from this machine's name and the configured HTTP port, and is
            // compared case-insensitively.
            Assert.Equal("http://" + Environment.MachineName.ToLower() + ":8080", ConfigControl.GetServerUrl(gelesen).ToLower());

            // A version newer than CurrentVersion is still written without complaint, but
            // ReadConfig rejects it with ArgumentException.
            config.Version = ConfigControl.CurrentVersion + 1;
            ConfigControl.WriteConfig(fileName, config);
            Assert.Throws<ArgumentException>(() => ConfigControl.ReadConfig(fileName));
        }

        [Fact]
        public void ConvertNetworkConfigÜbernimmtDieNetzwerkdatenbank()
        {
            var fileName = Path.Combine(dir, "network.xml");
            File.WriteAllText(fileName, "<NetworkConfig Server=\"localhost\" Port=\"3050\" Alias=\"valrerix\" DbUser=\"SYSDBA\" DbPassword=\"geheim\" />");

            var config = ConfigControl.ConvertNetworkConfig(NetworkConfigControl.ReadConfig(fileName));

            Assert.Equal(DbTypes.Network, config.DbType);
            Assert.Equal("localhost", config.DbNetworkServer);
            Assert.Equal(3050, config.DbNetworkPort);
            Assert.Equal("valrerix", config.DbNetworkAlias);
            Assert.Equal("SYSDBA", config.DbNetworkUser);
            Assert.Equal("geheim", config.DbNetworkPassword);
        }
    }
}
