using System;
using System.IO;
using System.IO.Pipes;
using log4net;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Meldet der Konfiguration (falls sie den Server gestartet hat und wartet), ob der Server läuft oder woran er scheiterte.
    /// </summary>
    public static class ConfiguratorPipe {
        public const string PipeName = "ValreRixConfigurator";
        static readonly ILog log = LogManager.GetLogger(typeof(ConfiguratorPipe));

        public static void SendRunning() => Send("running");

        public static void SendException(Exception ex) => Send("exception;" + ex.Message);

        static void Send(string message) {
            try {
                using (var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out)) {
                    pipe.Connect(500);

                    using (var writer = new StreamWriter(pipe)) {
                        writer.Write(message);
                    }
                }
            } catch (Exception ex) when (ex is TimeoutException || ex is IOException) {
                // keine Konfiguration wartet
                log.Debug("Configurator pipe: " + ex.Message);
            }
        }
    }
}
