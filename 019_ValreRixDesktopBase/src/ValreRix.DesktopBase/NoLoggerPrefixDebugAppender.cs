/*
 * Debug appender whose per-event step only flushes System.Diagnostics.Debug output when
 * ImmediateFlush is set.
 */
using log4net.Appender;
using log4net.Core;

namespace ValreRix.Desktop
{
  public class NoLoggerPrefixDebugAppender : DebugAppender
  {
    protected override void Append(LoggingEvent loggingEvent)
    {
      if (ImmediateFlush)
      {
        System.Diagnostics.Debug.Flush();
      }
    }
  }
}
