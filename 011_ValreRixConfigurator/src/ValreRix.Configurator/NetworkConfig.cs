namespace ValreRix.Configurator
{
    public class NetworkConfig
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Server;
        [System.Xml.Serialization.XmlAttribute]
        public int Port;
        [System.Xml.Serialization.XmlAttribute]
        public string Alias;
        [System.Xml.Serialization.XmlAttribute]
        public string DbUser;
        [System.Xml.Serialization.XmlAttribute]
        public string DbPassword;
    }
    
    public static class NetworkConfigControl
    {
        public static NetworkConfig ReadConfig(string fileName)
        {
            var serializer = new System.Xml.Serialization.XmlSerializer (typeof(NetworkConfig));      
            System.IO.StreamReader reader = new System.IO.StreamReader(fileName);
            NetworkConfig config =  (NetworkConfig)serializer.Deserialize(reader);
            reader.Close();
            
            return config;            
        }
    } 
}
