/*
 * Extension that posts a string body with HttpClient and completes a task with the response text,
 * turning failures into faulted tasks.
 */
using log4net;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValreRix.Desktop
{
  public static class HttpClientHelper
  {
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Continuations run on the default scheduler, so no synchronization context is needed. A
    /// non-success status makes EnsureSuccessStatusCode throw and faults the task; transport errors
    /// arrive as AggregateException and are unwrapped to their base exception first.
    /// </summary>
    public static Task<String> PostStringAsync(this HttpClient client, Uri uri, String body = "")
    {
      var tcs = new TaskCompletionSource<String>();

      // The whole body goes to the Debug log.
      log.Debug($"Begin POST {uri}: {body}");
      client.PostAsync(uri, new StringContent(body)).ContinueWith(taskResponse =>
      {
        log.Debug($"End POST {uri}");
        try
        {
          var response = taskResponse.Result;

          response.EnsureSuccessStatusCode();

          log.Debug($"Begin POST Read {uri}");
          response.Content.ReadAsStringAsync().ContinueWith(taskContent =>
          {
            log.Debug($"End POST Read {uri}");
            try
            {
              tcs.SetResult(taskContent.Result);
            }
            catch (AggregateException ex)
            {
              tcs.SetException(ex.GetBaseException());
            }
          }, TaskScheduler.Default);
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
  }
}
