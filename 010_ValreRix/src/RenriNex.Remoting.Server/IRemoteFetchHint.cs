namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Remoting-Hint.
    /// </summary>
    public interface IRemoteFetchHint
    {
        /// <summary>
        /// Liefert entsprechende Felder und/oder Methoden und/oder Events.
        /// </summary>
        /// <param name="remoteFetchPaths">Remote-Pfade</param>
        void EnumRemoteFetchPaths(RemoteFetchPathCollection remoteFetchPaths);
    }
}
