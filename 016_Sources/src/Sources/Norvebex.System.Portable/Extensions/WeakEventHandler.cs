namespace System
{
    public static class WeakEventHandler
    {
        public static EventHandler<T> From<T>(Action<EventHandler<T>> removeHandler, EventHandler<T> handler) where T : EventArgs
        {
            var wr = new WeakReference(handler);
            EventHandler<T> weakHandler = null;
            weakHandler = (sender, e) =>
            {
                if (wr.Target is EventHandler<T> evh)
                {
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
