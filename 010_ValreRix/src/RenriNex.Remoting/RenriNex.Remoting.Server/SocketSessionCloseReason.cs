namespace RenriNex.Remoting.Server
{
    public enum SocketSessionCloseReason
    {
        Normal,
        Error,
    }
}
