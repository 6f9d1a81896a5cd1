/*
 * log4net appender that writes each rendered event to the Windows event log as an Error entry
 * under the ".NET Runtime" source with event id 0x402.
 */
using log4net.Appender;
using log4net.Core;

namespace ValreRix.Desktop
{
  public class EventLogAppender : AppenderSkeleton
  {
    protected override bool RequiresLayout => true;

    protected override void Append(LoggingEvent loggingEvent)
    {
      var appEventMessage = RenderLoggingEvent(loggingEvent);

      // Longer renderings are cut to their first 30000 characters, so 45000 characters become
      // 30000.
      if (appEventMessage.Length > 30000)
      {
        appEventMessage = appEventMessage.Substring(0, 30000);
      }

      var es = new System.Diagnostics.EventLog
      {
        Source = ".NET Runtime"
      };

      es.WriteEntry(appEventMessage, System.Diagnostics.EventLogEntryType.Error, 0x402);
    }
  }
}
