/*
 * Wraps a handler so that the event source holds only a weak reference to the handler's target,
 * plus the method to call. Each call rebuilds a delegate on the live target. Once the target is
 * collected, the next call passes the wrapper to removeHandler. A handler without a target is kept
 * strongly.
 */
namespace System
{
    public static class WeakEventHandler
    {
        public static EventHandler<T> From<T>(Action<EventHandler<T>> removeHandler, EventHandler<T> handler) where T : EventArgs
        {
            var wr = handler.Target == null ? null : new WeakReference(handler.Target);
            var staticHandler = handler.Target == null ? handler : null;
            var method = handler.Method;
            // Declared before it is assigned so the lambda can pass itself to removeHandler.
            EventHandler<T> weakHandler = null;
            weakHandler = (sender, e) =>
            {
                if (staticHandler != null)
                {
                    staticHandler(sender, e);
                }
                else if (wr.Target is object subscriber)
                {
                    var evh = (EventHandler<T>)Delegate.CreateDelegate(typeof(EventHandler<T>), subscriber, method);
                    evh(sender, e);
                }
                else
                {
                    removeHandler(weakHandler);
                }
            };

            return weakHandler;
        }
    }
}
