/*
 * Download progress, success flag and error text, each marked for remote fetch via the Remote
 * attribute.
 */
using RenriNex.Remoting.Server;

namespace RenriNex.Ambassador.Platform
{
    public class DownloadState
    {
        [Remote(Fetch=true)]
        public int ProgressPercentage { get; set; }
        [Remote(Fetch=true)]
        public bool IsSuccess { get; set; }
        [Remote(Fetch=true)]
        public string Error { get; set; }
    }
}
