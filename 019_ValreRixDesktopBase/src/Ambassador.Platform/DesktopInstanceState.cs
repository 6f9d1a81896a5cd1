/*
 * Reports an instance's phase, an optional download percentage that may be null, and error text.
 */
using RenriNex.Remoting.Server;

namespace RenriNex.Ambassador.Platform
{
    public class DesktopInstanceState
    {
        public DesktopInstancePhase Phase { get; set; }

        public int? DownloadProgressPercentage { get; set; }

        public string Error { get; set; }
    }
}
