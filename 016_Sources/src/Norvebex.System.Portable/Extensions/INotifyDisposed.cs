/*
 * Lets other code learn, through one event, when an object has been disposed.
 */
namespace System
{
    public interface INotifyDisposed
    {
        event EventHandler Disposed;
    }
}
