using System;
using System.Text.RegularExpressions;

namespace ValreRix.Desktop
{
    public class ServerConfiguration
    {
        public string Protocol { get; set; }

        public string Hostname { get; set; }

        public string Port { get; set; }

        public Uri GetBaseUri()
        {
            return new Uri(Protocol + "://" + Hostname + (string.IsNullOrEmpty(Port) ? string.Empty : ":" + Port));
        }

        public static ServerConfiguration Decode(string s)
        {
            var regex = new Regex(@"[$](?<protocol>(http)|(https));(?<host>(([a-zA-Z0-9]|[a-zA-Z0-9][\w\-]*[a-zA-Z0-9])\.)*([A-Za-z0-9]|[A-Za-z0-9][\w\-]*[A-Za-z0-9]));(?<port>\d*);(?<desktopId>[{(]?[0-9A-Fa-f]{8}[-]?([0-9A-Fa-f]{4}[-]?){3}[0-9A-Fa-f]{12}[)}]?)[$]");
            var match = regex.Match(s);
            if (match.Success)
            {
                return new ServerConfiguration
                {
                    Protocol = match.Groups["protocol"].Value,
                    Hostname = match.Groups["host"].Value,
                    Port = match.Groups["port"].Value,
                };
            }
            else
            {
                return null;
            }
        }
    }
}
