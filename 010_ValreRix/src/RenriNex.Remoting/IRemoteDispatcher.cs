/*
 * Takes incoming text through Dispatch and hands outgoing text to TransmitRequested subscribers.
 */
namespace RenriNex.Remoting
{
    using System;

    public interface IRemoteDispatcher
    {
        event EventHandler<ValueEventArgs<string>> TransmitRequested;

        event EventHandler Disposed;

        void Dispatch(string s);
    }
}
