namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Remoting-Hint fpür Properties.
    /// </summary>
    public interface IRemoteHint
    {
        /// <summary>
        /// Liefert entsprechende Messages.
        /// </summary>
        /// <param name="remoteProperties">Remote-Properties</param>
        void EnumRemoteProperties(RemotePropertyCollection remoteProperties);
    }
}
