using Plossum.CommandLine;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Basismodul;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Optionen der Befehlszeile des Servers (z.B. /UserName=admin /Password=… für eine automatische Anmeldung beim Entwickeln).
    /// </summary>
    [CommandLineManager]
    public class ServerCommandLineOptions : IRemoteOptions, IFormularOptions, IAutoUpdateCommandLineOptions {
        [CommandLineOption(Description = "Benutzername für die automatische Anmeldung")]
        public string UserName { get; set; }

        [CommandLineOption(Description = "Passwort für die automatische Anmeldung")]
        public string Password { get; set; }

        [CommandLineOption(Description = "Simulierte Latenzzeit in ms")]
        public int Latency { get; set; }

        [CommandLineOption(Description = "Simulierte Upload-Bandbreite in Bit/s")]
        public int BandwidthUpload { get; set; }

        [CommandLineOption(Description = "Simulierte Download-Bandbreite in Bit/s")]
        public int BandwidthDownload { get; set; }

        [CommandLineOption(Description = "Ordner für Tracing-Dateien")]
        public string TraceDir { get; set; }

        [CommandLineOption(Description = "Formulare in die vorgegebenen (System-)Formulare speichern")]
        public bool SaveToVorgegebene { get; set; }

        [CommandLineOption(Description = "Adresse des Update-Servers")]
        public string UpdateUrl { get; set; }
    }
}
