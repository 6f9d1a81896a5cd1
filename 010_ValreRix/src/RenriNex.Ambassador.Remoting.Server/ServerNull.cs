namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Represents the null object.
    /// </summary>
    public class ServerNull : IDefinitionProvider
    {
        /// <summary>
        /// A null definition lets null values go through the same provider path as other values.
        /// </summary>
        public object GetDefinition()
        {
            return null;
        }
    }
}
