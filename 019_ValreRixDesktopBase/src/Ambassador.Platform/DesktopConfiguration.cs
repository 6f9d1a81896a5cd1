/*
 * Holds a server endpoint and desktop ids, builds the base Uri, and round-trips the endpoint plus
 * the first id through a $-delimited, semicolon-separated string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriNex.Ambassador.Platform
{
    public class DesktopConfiguration
    {
        public IEnumerable<Guid> DesktopIds { get; set; } = new Guid[0];

        public static readonly Version CurrentApiVersion = new Version(18, 10, 0, 0);

        public string Protocol { get; set; }
        public string Hostname { get; set; }
        public string Port { get; set; }

        /// <summary>
        /// An empty Port adds no colon, so the scheme's default port applies.
        /// </summary>
        public Uri GetBaseUri()
        {
            return new Uri(this.Protocol + "://" + this.Hostname +
                           (string.IsNullOrEmpty(this.Port) ? string.Empty : ":" + this.Port));
        }

        /// <summary>
        /// Only the first id is written, so DesktopIds must not be empty; https, srv and 8443 give
        /// $https;srv;8443;&lt;id&gt;$.
        /// </summary>
        public string Encode()
        {
            return string.Format("${0};{1};{2};{3}$", this.Protocol.Replace(":", ""), this.Hostname, this.Port, this.DesktopIds.First());
        }

        public static DesktopConfiguration Decode(string s)
        {
            // Accepts only http or https, a possibly empty port and a Guid; the match may sit
            // inside longer text.
            var regex = new Regex(@"[$](?<protocol>(http)|(https));(?<host>(([a-zA-Z0-9]|[a-zA-Z0-9][\w\-]*[a-zA-Z0-9])\.)*([A-Za-z0-9]|[A-Za-z0-9][\w\-]*[A-Za-z0-9]));(?<port>\d*);(?<desktopId>[{(]?[0-9A-Fa-f]{8}[-]?([0-9A-Fa-f]{4}[-]?){3}[0-9A-Fa-f]{12}[)}]?)[$]");
            var match = regex.Match(s);

            if (match.Success) {
                return new DesktopConfiguration
                {
                    Protocol = match.Groups["protocol"].Value,
                    Hostname = match.Groups["host"].Value,
                    Port = match.Groups["port"].Value,

                    DesktopIds = new[]{new Guid(match.Groups["desktopId"].Value)},
                };
            }

            // Unmatched input yields null.
            return null;
        }
    }
}
