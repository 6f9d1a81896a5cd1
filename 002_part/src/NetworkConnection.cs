using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace RenriNex.NetworkHelper
{
    /// <summary>
    /// Meldet sich mit Anmeldeinformationen an einer Netzwerkfreigabe (\\server\freigabe) an, solange das Objekt lebt (Windows, mpr.dll).
    /// </summary>
    public class NetworkConnection : IDisposable
    {
        private readonly string networkName;

        public NetworkConnection(string networkName, NetworkCredential credentials)
        {
            this.networkName = networkName;
            var netResource = new NetResource { Scope = 2 /* GlobalNetwork */, ResourceType = 1 /* Disk */, DisplayType = 3 /* Share */, RemoteName = networkName };
            var userName = string.IsNullOrEmpty(credentials.Domain) ? credentials.UserName : $@"{credentials.Domain}\{credentials.UserName}";
            var result = WNetAddConnection2(netResource, credentials.Password, userName, 0);
            if (result != 0)
                throw new Win32Exception(result, $"Die Verbindung zu {networkName} ist fehlgeschlagen.");
        }

        public void Dispose()
        {
            WNetCancelConnection2(networkName, 0, true);
        }

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int Scope;
            public int ResourceType;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }
    }
}
