using System;
using System.IO;
using System.Net;
using System.Text;

namespace ValreRix.Desktop
{
  public static partial class WebRequestHelper
  {
    public static String GetResponseString(this WebRequest request, String body)
    {
      log.Debug($"Begin write body {request.Method} {request.RequestUri}: {body}");

      using (var stream = request.GetRequestStream())
      using (var sw = new StreamWriter(stream, new UTF8Encoding(false)))
      {
        sw.Write(body);
      }

      log.Debug($"End write body {request.Method} {request.RequestUri}");

      return GetResponseString(request);
    }

    public static String GetResponseString(this WebRequest request)
    {
      log.Debug($"Begin {request.Method} {request.RequestUri}");

      using (var response = request.GetResponse())
      using (var sr = new StreamReader(response.GetResponseStream()))
      {
        var result = sr.ReadToEnd();

        log.Debug($"End {request.Method} {request.RequestUri}");

        return result;
      }
    }
  }
}
