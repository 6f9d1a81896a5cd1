/*
 * Reads network and database connection settings from an XML file into a NetworkConfig, with each
 * setting stored as an attribute of the root element.
 */
namespace ValreRix.Configurator
{
    public class NetworkConfig : RenriNex.Entities.INetworkConfig
    {
        /// <summary>
        /// Each property maps to an attribute rather than a child element, for example Port="5000"
        /// on the root element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Server { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public int Port { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Alias { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string DbUser { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string DbPassword { get; set; }
    }
    
    public static class NetworkConfigControl
    {
        public static NetworkConfig ReadConfig(string fileName)
        {
            // By default the serializer expects the root element to be named NetworkConfig, after
            // the type.
            var serializer = new System.Xml.Serialization.XmlSerializer (typeof(NetworkConfig));      
            System.IO.StreamReader reader = new System.IO.StreamReader(fileName);
            // Attributes missing from the file keep their defaults, such as null strings and a
            // Port of zero.
            NetworkConfig config =  (NetworkConfig)serializer.Deserialize(reader);
            reader.Close();
            
            return config;            
        }
    } 
}
