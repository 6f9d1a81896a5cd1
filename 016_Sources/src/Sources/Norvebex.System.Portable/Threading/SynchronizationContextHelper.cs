namespace System.Threading
{
    public static class SynchronizationContextHelper
    {
        /// <summary>
        /// Aktion asynchron im Kontext ausführen
        /// </summary>
        public static void BeginInvoke(this SynchronizationContext context, Action action)
        {
            context.Post(state => action(), null);
        }

        /// <summary>
        /// Aktion im Kontext ausführen und warten, bis sie ausgeführt ist
        /// </summary>
        public static void Invoke(this SynchronizationContext context, Action action)
        {
            context.Send(state => action(), null);
        }
    }
}
