/*
 * Plain settable data for an init request; BrowserSessionState copies its connection fields and
 * LogExceptionApp reads Args and Body.
 */
using System.Collections.Generic;

namespace RenriNex.Remoting.Server
{
    public class InitCommand
    {
        public string AppName { get; set; }
        public string Cookie { get; set; }
        public string DesktopId { get; set; }
        public string Protocol { get; set; }
        public string Hostname { get; set; }
        public string Port { get; set; }
        public string UserAgent { get; set; }
        public Dictionary<string, string> Args { get; set; }
        public string Body { get; set; }
    }
}
