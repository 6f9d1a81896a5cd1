namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Root des Remotings
    /// </summary>
    public interface IRemoteRoot
    {
        /// <summary>
        /// Objekt des Root
        /// </summary>
        object Object { get; }

        /// <summary>
        /// "root.Init()" auf dem Client wird aufgerufen
        /// </summary>
        void Init();
    }
}
