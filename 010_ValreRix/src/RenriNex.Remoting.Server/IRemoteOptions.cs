namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Optionen des Remotings.
    /// </summary>
    public interface IRemoteOptions
    {
        /// <summary>
        /// Benutzernamen
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Passwort
        /// </summary>
        string Password { get; }

        /// <summary>
        /// Latenzzeit in ms
        /// </summary>
        int Latency { get; }

        /// <summary>
        /// Upload-Bandbreite in Bit/s
        /// </summary>
        int BandwidthUpload { get; }

        /// <summary>
        /// Download-Bandbreite in Bit/s
        /// </summary>
        int BandwidthDownload { get; }

        /// <summary>
        /// Ordner für Tracing-Dateien
        /// </summary>
        string TraceDir { get; }
    }
}
