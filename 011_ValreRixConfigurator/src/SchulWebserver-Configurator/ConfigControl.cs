/*
 * Builds, converts, stores and loads the configurator's Config objects as XML files. DefaultConfig
 * detects the system proxy and fills fixed server and local-database defaults.
 * ConvertNetworkConfig starts from those defaults and switches the database to a network one.
 * WriteConfig makes a timestamped backup of the existing file before overwriting it, and
 * ReadConfig rejects files stamped with a newer Version. CurrentVersion is shared by
 * DefaultConfig, which stamps it, and ReadConfig, which compares against it; it is 0 until
 * assigned.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace ValreRix.Configurator
{
    public static class ConfigControl
    {
        /// <summary>
        /// Version written into new configs and the highest version ReadConfig accepts.
        /// </summary>
        public static int CurrentVersion;

        /// <summary>
        /// Filled by DefaultConfig; if proxy detection throws, these keep the values from the
        /// previous call, initially null and 0.
        /// </summary>
        static string ProxyServer;
        static int ProxyPort;

        public static Config DefaultConfig()
        {
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            string testUrl = "www.google.com";

            try
            {
                // GetProxy returns the destination itself when no proxy applies, so a host
                // containing the test address means a direct connection and the proxy is cleared
                // to empty and 0.
                Uri uri = proxy.GetProxy(new Uri("http://" + testUrl));
                ProxyServer = uri.Host;
                ProxyPort = uri.Port;
                if (ProxyServer.ToLower().Contains(testUrl))
                {
                    ProxyServer = "";
                    ProxyPort = 0;
                }
            }
            catch (Exception)
            {
            }

            return new Config()
            {
                Version = CurrentVersion,
                SystemProxyServer = ProxyServer,
                SystemProxyHttpPort = ProxyPort,
                ServerHttpServer = true,
                ServerListenHttpPort = 80,
                ServerHttpsServer = false,
                ServerListenHttpsPort = 443,
                DbType = DbTypes.Local,
                DbLocalPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValreRix", "Datenbank")
            };
        }

        public static Config ConvertNetworkConfig(NetworkConfig networkConfig)
        {
            // Non-database settings, including the detected proxy, come from the defaults.
            Config result = DefaultConfig();
            result.DbNetworkAlias = networkConfig.Alias;
            result.DbNetworkUser = networkConfig.DbUser;
            result.DbNetworkPassword = networkConfig.DbPassword;
            result.DbNetworkServer = networkConfig.Server;
            result.DbNetworkPort = networkConfig.Port;
            result.DbType = DbTypes.Network;
            return result;
        }

        public static void WriteConfig(string fileName, Config config)
        {
            XmlSerializer xmlSer = new XmlSerializer(typeof(Config));
            StreamWriter writer = null;

            // Backup-Config schreiben
            try
            {
                // The backup sits next to the original, for example settings.xml at 14:05 becomes
                // settings-<short date>-14.05.xml; the date format follows the current culture.
                // Any failure, such as no existing file, is ignored so the first write still
                // works.
                string backupFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetFileNameWithoutExtension(fileName) + "-" + DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString().Replace(":", ".") + ".xml");
                File.Copy(Path.GetFullPath(fileName),backupFile, true);
            }
            catch(Exception) { }

            // Config schreiben
            writer = new StreamWriter(fileName);
            xmlSer.Serialize(writer, config);
            writer.Close();
        }

        public static Config ReadConfig(string fileName)
        {
            XmlSerializer xmlSer = new XmlSerializer(typeof(Config));
            StreamReader reader = new StreamReader(fileName);
            Config cfg = (Config)xmlSer.Deserialize(reader);
            reader.Close();

            // Older or equal versions are returned unchanged.
            if (cfg.Version > CurrentVersion)
            {
                throw new ArgumentException("Version inkompatibel");
            }

            return cfg;
        }

        public static string GetServerUrl(Config config)
        {
            bool useSsl = config.ServerHttpsServer;
            string sslPort = config.ServerListenHttpsPort == 443 ? "" : ":" + config.ServerListenHttpsPort;
            string httpPort = config.ServerListenHttpPort == 80 ? "" : ":" + config.ServerListenHttpPort;
            return (useSsl ? "https://" : "http://") + Environment.MachineName + (useSsl ? sslPort : httpPort).ToLower();
        }

        internal static bool HasLizenznehmer(Config config)
        {
            // All three bug-report fields must be non-blank.
            return
                !String.IsNullOrWhiteSpace(config.BugReportEmail) &&
                !String.IsNullOrWhiteSpace(config.BugReportLizenznehmer) &&
                !String.IsNullOrWhiteSpace(config.BugReportTelefon);
        }



        public static string ComputePasswordHash(string password)
        {
            return RenriNex.ValreRix.Basismodul.PasswordHelper.ComputePasswordHash(password);
        }
    }
}
