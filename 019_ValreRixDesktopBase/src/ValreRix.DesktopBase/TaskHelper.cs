/*
 * Returns a task that completes after the given time span, using a one-shot thread-pool timer that
 * disposes itself when it fires.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValreRix.Desktop
{
  public class TaskHelper
  {
    public static Task Delay(TimeSpan timeSpan)
    {
      var tcs = new TaskCompletionSource<Object>();

      Timer timer = null;
      timer = new Timer(_ =>
      {
        tcs.SetResult(null);
        timer.Dispose();
      });
      timer.Change(timeSpan, Timeout.InfiniteTimeSpan);

      return tcs.Task;
    }
  }
}
