namespace RenriNex.Remoting.Server
{
    using log4net;

    /// <summary>
    /// Debug-Ausgaben mit einem Präfix, nach dem sich das Log filtern lässt
    /// </summary>
    public static class DebugHelper
    {
        public static void DebugPrefix(this ILog log, string prefix, object message, params object[] args)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(prefix + ": " + (args.Length > 0 ? string.Format(message.ToString(), args) : message));
            }
        }
    }
}
