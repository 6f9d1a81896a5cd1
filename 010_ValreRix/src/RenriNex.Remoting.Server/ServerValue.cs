namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Definitionsprovider für Werttypen
    /// </summary>
    public class ServerValue : IDefinitionProvider
    {
        private readonly IValueDefinition definition;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="definition">Wert-Definition</param>
        public ServerValue(IValueDefinition definition)
        {
            this.definition = definition;
        }

        /// <summary>
        /// Liefert die Definition
        /// </summary>
        /// <returns>Definition</returns>
        public object GetDefinition()
        {
            // Returns the wrapped value definition unchanged. GetDefinitionProvider builds this
            // only for non-null definitions.
            return this.definition;
        }
    }
}
