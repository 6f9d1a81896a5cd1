namespace RenriNex.Remoting
{
    /// <summary>
    /// Transmitter-Interface
    /// </summary>
    public interface ITransmitter
    {
        /// <summary>
        /// Methodenaufruf transmitieren
        /// </summary>
        /// <param name="methodCall">Methodenaufruf</param>
        void Transmit(MethodCall methodCall);
    }
}
