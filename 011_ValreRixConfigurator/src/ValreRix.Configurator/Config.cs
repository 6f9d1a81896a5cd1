using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace ValreRix.Configurator
{
    // Die Einstellungen des Servers (config.xml); der Server liest sie als SchuleConfig.
    public class Config
    {
        public const string FileName = "config.xml";

        public int Version { get; set; }

        public string SystemProxyServer { get; set; }
        public int SystemProxyHttpPort { get; set; }
        public string SystemProxyUserName { get; set; }
        public string SystemProxyPasswordEncrypted { get; set; }

        public bool ServerHttpServer { get; set; }
        public int ServerListenHttpPort { get; set; }
        public bool ServerHttpsServer { get; set; }
        public int ServerListenHttpsPort { get; set; }
        public string ServerCertificateFile { get; set; }
        public string ServerCertificatePassword { get; set; }

        public DbTypes DbType { get; set; }
        public string DbLocalPath { get; set; }
        public string DbNetworkServer { get; set; }
        public int DbNetworkPort { get; set; }
        public string DbNetworkAlias { get; set; }
        public string DbNetworkUser { get; set; }
        public string DbNetworkPassword { get; set; }

        public string BugReportLizenznehmer { get; set; }
        public string BugReportAnsprechpartner { get; set; }
        public string BugReportEmail { get; set; }
        public string BugReportTelefon { get; set; }

        public string AutoBackupTime { get; set; }
        public string AutoBackupTime2 { get; set; }

        // config.xml im Programmverzeichnis; null, wenn es keine gibt
        public static Config Load()
        {
            var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            return File.Exists(fileName) ? ConfigControl.ReadConfig(fileName) : null;
        }

        public X509Certificate2 GetCertificate()
        {
            var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServerCertificateFile ?? "");
            return new X509Certificate2(fileName, ServerCertificatePassword);
        }
    }
}
