using RenriNex.Ambassador.Platform;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ValreRix.Desktop
{
    public class ServerConfigurationSerializer
    {
        private static readonly DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ServerConfiguration));
        public static ServerConfiguration Deserialize(string json)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (ServerConfiguration)serializer.ReadObject(ms);
            }
        }

        public static string Serialize(ServerConfiguration serverConfiguration)
        {
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, serverConfiguration);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
