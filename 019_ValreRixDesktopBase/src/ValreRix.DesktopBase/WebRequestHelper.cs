/*
 * Task-based and blocking helpers around WebRequest: they set the HTTP method, optionally write a
 * UTF-8 body, send the request and read the whole response as a string. Begin/End pairs are turned
 * into tasks with FromAsync, and continuations run on the default scheduler, so callers need no
 * synchronization context.
 */
using RenriNex.WebHelper;
using log4net;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace ValreRix.Desktop
{
  public static partial class WebRequestHelper
  {
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public static Task<Stream> GetRequestStreamAsync(this WebRequest request)
    {
      return Task<Stream>.Factory.FromAsync(request.BeginGetRequestStream, request.EndGetRequestStream, null);
    }

    public static Task<WebResponse> GetResponseAsync(this WebRequest request)
    {
      return Task<WebResponse>.Factory.FromAsync(request.BeginGetResponse, request.EndGetResponse, null);
    }

    /// <summary>
    /// GET uses the bodyless overload, which never opens a request stream.
    /// </summary>
    public static Task<String> GetAsync(this WebRequest request)
    {
      request.Method = "GET";

      return GetResponseStringAsync(request);
    }

    public static Task<String> PostAsync(this WebRequest request, String body = "")
    {
      request.Method = "POST";

      return GetResponseStringAsync(request, body);
    }

    public static Task<String> PutAsync(this WebRequest request, String body = "")
    {
      request.Method = "PUT";

      return GetResponseStringAsync(request, body);
    }

    /// <summary>
    /// Writes the body before asking for the response, and Unwrap flattens the nested response
    /// task. A failure getting the request stream faults the outer continuation; response errors,
    /// including WebException for error status codes, are unwrapped from AggregateException before
    /// faulting the result.
    /// </summary>
    public static Task<String> GetResponseStringAsync(this WebRequest request, String body)
    {
      log.Debug($"Begin upload body {request.Method} {request.RequestUri}: {body}");

      return request.GetRequestStreamAsync().ContinueWith(task =>
      {
        using (var stream = task.Result)
        {
          var tcs = new TaskCompletionSource<String>();

          log.Debug($"End upload body {request.Method} {request.RequestUri}");
          log.Debug($"Begin write body {request.Method} {request.RequestUri}");

          // Disposing the writer flushes the body and closes the request stream, which must happen
          // before GetResponseAsync.
          using (var sw = new StreamWriter(stream, new UTF8Encoding(false)))
          {
            sw.Write(body);
          }

          log.Debug($"End write body {request.Method} {request.RequestUri}");
          log.Debug($"Begin {request.Method} {request.RequestUri}");

          request.GetResponseAsync().ContinueWith(taskResponse =>
          {
            log.Debug($"End {request.Method} {request.RequestUri}");
            try
            {
              using (var response = taskResponse.Result)
              {
                log.Debug($"Begin read {request.Method} {request.RequestUri}");
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                  var result = sr.ReadToEnd();

                  log.Debug($"End read {request.Method} {request.RequestUri}");

                  tcs.SetResult(result);
                }
              }
            }
            catch (AggregateException ex)
            {
              tcs.SetException(ex.GetBaseException());
            }
            catch (Exception ex)
            {
              tcs.SetException(ex);
            }
          }, TaskScheduler.Default);

          return tcs.Task;
        }
      }, TaskScheduler.Default).Unwrap();
    }

    /// <summary>
    /// For requests without a body; a failed response surfaces through task.Result, so the returned
    /// task faults carrying that AggregateException rather than the base exception.
    /// </summary>
    public static Task<String> GetResponseStringAsync(this WebRequest request)
    {
      log.Debug($"Begin {request.Method} {request.RequestUri}");

      return request.GetResponseAsync().ContinueWith(task =>
      {
        log.Debug($"End {request.Method} {request.RequestUri}");

        using (var response = task.Result)
        {
          log.Debug($"Begin read {request.Method} {request.RequestUri}");
          using (var sr = new StreamReader(response.GetResponseStream()))
          {
            var result = sr.ReadToEnd();

            log.Debug($"End read {request.Method} {request.RequestUri}");

            return result;
          }
        }
      }, TaskScheduler.Default);
    }

    /// <summary>
    /// Blocking variants that set the method and return the response string on the calling thread.
    /// </summary>
    public static String Get(this WebRequest request)
    {
      request.Method = "GET";

      return GetResponseString(request);
    }

    public static String Post(this WebRequest request, String body = "")
    {
      request.Method = "POST";

      return GetResponseString(request, body);
    }

    public static String Put(this WebRequest request, String body = "")
    {
      request.Method = "PUT";

      return GetResponseString(request, body);
    }
  }
}
