/*
 * log4net appender that uploads each rendered event by HTTP PUT to /api/logexception on a
 * configured server.
 */
using log4net.Appender;
using log4net.Core;
using System;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using System.Text;
using RenriNex.WebHelper;

namespace ValreRix.Desktop
{
  public class ServerAppender : AppenderSkeleton
  {
    /// <summary>
    /// Static, so one value applies to every instance; nothing is sent until both UriBase and Token
    /// are set.
    /// </summary>
    public static Uri UriBase { get; set; }

    public static String Token { get; set; }

    protected override bool RequiresLayout => true;

    protected override void Append(LoggingEvent loggingEvent)
    {
      if (UriBase != null && Token != null)
      {
        try
        {
          // The token travels as an escaped query parameter; the body is written as UTF-8 without
          // a byte order mark, and the call blocks until the response arrives, which is then
          // discarded.
          var request = WebRequestFactory.CreateWebRequest(UriBase.FormatPathQueryString("/api/logexception", new System.Collections.Generic.Dictionary<string, string>
          {
            { "Token", Token }
          }));

          request.Method = "PUT";

          using (Stream stream = request.GetRequestStream())
          using (StreamWriter sw = new StreamWriter(stream, new UTF8Encoding(false)))
          {
            sw.Write(RenderLoggingEvent(loggingEvent));
          }

          using (WebResponse response = request.GetResponse())
          {
          }
        }
        catch (Exception)
        {
        }
      }
    }
  }
}
