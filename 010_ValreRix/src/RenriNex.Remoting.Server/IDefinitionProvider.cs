namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Provider der die Definition liefert.
    /// </summary>
    public interface IDefinitionProvider
    {
        /// <summary>
        /// Definition
        /// </summary>
        /// <returns>Definition</returns>
        object GetDefinition();
    }
}
