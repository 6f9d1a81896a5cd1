/*
 * Wraps WebClient's event-based downloads of a file, bytes or a string in tasks. Each method
 * subscribes its handlers, starts the download and completes a TaskCompletionSource from the
 * completed event, disposing the WebClient there, so a client can serve one call only. Progress is
 * reported in steps of ten percent with a final 100 on success. Expected network and file errors
 * are logged at Info, all others as errors.
 */
using log4net;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace ValreRix.Desktop
{
  public static class WebClientHelper
  {
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Downloads into destFilePath + ".part" and only on success replaces the destination with it,
    /// so a failed download leaves the old file in place.
    /// </summary>
    public static Task DownloadFileTaskAsync(this WebClient webClient, Uri address, String destFilePath, Action<Int32> progressPercentageCallback = null)
    {
      log.Info($"Downloading {address}");

      var tcs = new TaskCompletionSource<Object>();
      String destFilePathPart = destFilePath + ".part";
      var progressPercentage = 0;

      if (progressPercentageCallback != null)
      {
        webClient.DownloadProgressChanged += (s, eventArgs) =>
        {
          // Reports only when the tens digit changes: events 3, 7, 12, 19, 25 call back with 10
          // and 20; 100 is forced at the end if not reached.
          if (progressPercentage / 10 != eventArgs.ProgressPercentage / 10)
          {
            progressPercentage = (eventArgs.ProgressPercentage / 10) * 10;
            log.Debug($"Download Progress {progressPercentage}");
            progressPercentageCallback(progressPercentage);
          }
        };
      }

      // Handlers are attached before the download starts so no event is missed.
      webClient.DownloadFileCompleted += (s, eventArgs) =>
      {
        // Disposed on completion whatever the outcome; the caller must not reuse this WebClient.
        webClient.Dispose();

        try
        {
          if (eventArgs.Error != null)
          {
            throw eventArgs.Error;
          }

          if (progressPercentageCallback != null && progressPercentage != 100)
          {
            progressPercentage = 100;
            progressPercentageCallback(progressPercentage);
          }

          // File.Move fails if the target already exists, hence the delete first.
          if (File.Exists(destFilePath))
          {
            File.Delete(destFilePath);
          }

          File.Move(destFilePathPart, destFilePath);

          log.Info($"Downloading {address} completed");

          tcs.SetResult(null);
        }
        catch (Exception ex) when (ex is WebException || ex is IOException || ex is UnauthorizedAccessException)
        {
          // Web, IO and access errors count as expected and are logged at Info; both branches
          // fault the task with the original exception.
          log.Info(ex);
          tcs.SetException(ex);
        }
        catch (Exception ex)
        {
          log.Error(ex);
          tcs.SetException(ex);
        }
      };

      webClient.DownloadFileAsync(address, destFilePathPart);

      return tcs.Task;
    }

    /// <summary>
    /// Same flow as the file download, but completes with the received bytes and writes no file.
    /// </summary>
    public static Task<Byte[]> DownloadDataTaskAsync(this WebClient webClient, Uri address, Action<Int32> progressPercentageCallback = null)
    {
      log.Info($"Downloading {address}");

      var tcs = new TaskCompletionSource<Byte[]>();

      var progressPercentage = 0;

      if (progressPercentageCallback != null)
      {
        webClient.DownloadProgressChanged += (s, eventArgs) =>
        {
          if (progressPercentage / 10 != eventArgs.ProgressPercentage / 10)
          {
            progressPercentage = (eventArgs.ProgressPercentage / 10) * 10;
            log.Debug($"Download Progress {progressPercentage}");
            progressPercentageCallback(progressPercentage);
          }
        };
      }

      webClient.DownloadDataCompleted += (s, eventArgs) =>
      {
        webClient.Dispose();

        try
        {
          if (eventArgs.Error != null)
          {
            throw eventArgs.Error;
          }

          if (progressPercentageCallback != null && progressPercentage != 100)
          {
            progressPercentage = 100;
            progressPercentageCallback(progressPercentage);
          }

          log.Info($"Downloading {address} completed");

          tcs.SetResult(eventArgs.Result);
        }
        catch (Exception ex) when (ex is WebException || ex is IOException || ex is UnauthorizedAccessException)
        {
          log.Info(ex);
          tcs.SetException(ex);
        }
        catch (Exception ex)
        {
          log.Error(ex);
          tcs.SetException(ex);
        }
      };

      webClient.DownloadDataAsync(address);

      return tcs.Task;
    }

    /// <summary>
    /// Same flow, decoding the response as UTF-8 because Encoding is set before the download
    /// starts.
    /// </summary>
    public static Task<String> DownloadStringTaskAsync(this WebClient webClient, Uri address, Action<Int32> progressPercentageCallback = null)
    {
      log.Info($"Downloading {address}");

      var tcs = new TaskCompletionSource<String>();
      var progressPercentage = 0;

      if (progressPercentageCallback != null)
      {
        webClient.DownloadProgressChanged += (s, eventArgs) =>
        {
          if (progressPercentage / 10 != eventArgs.ProgressPercentage / 10)
          {
            progressPercentage = (eventArgs.ProgressPercentage / 10) * 10;
            log.Debug($"Download Progress {progressPercentage}");
            progressPercentageCallback(progressPercentage);
          }
        };
      }

      webClient.DownloadStringCompleted += (s, eventArgs) =>
      {
        webClient.Dispose();

        try
        {
          if (eventArgs.Error != null)
          {
            throw eventArgs.Error;
          }

          if (progressPercentageCallback != null && progressPercentage != 100)
          {
            progressPercentage = 100;
            progressPercentageCallback(progressPercentage);
          }

          log.Info($"Downloading {address} completed");

          tcs.SetResult(eventArgs.Result);
        }
        catch (Exception ex) when (ex is WebException || ex is IOException || ex is UnauthorizedAccessException)
        {
          log.Info(ex);
          tcs.SetException(ex);
        }
        catch (Exception ex)
        {
          log.Error(ex);
          tcs.SetException(ex);
        }
      };

      webClient.Encoding = Encoding.UTF8;
      webClient.DownloadStringAsync(address);

      return tcs.Task;
    }
  }
}
