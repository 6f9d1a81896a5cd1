/*
 * Sends string bodies to one URI by HTTP POST one after another, in the order queued, on
 * thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RenriNex.WebHelper;

namespace ValreRix.Desktop
{
  public class PostQueue : IDisposable
  {
    private readonly Uri uri;
    private readonly Queue<String> stateQueue = new Queue<String>();
    bool isDisposed = false;
    private bool isSending;

    public PostQueue(Uri uri)
    {
      this.uri = uri;
    }

    public void Dispose()
    {
      isDisposed = true;
    }

    public void PostAsync(String body)
    {
      lock (stateQueue)
      {
        if (!isDisposed)
        {
          stateQueue.Enqueue(body);
        }
      }

      ThreadPool.QueueUserWorkItem(state => ProcessQueue());
    }

    private void ProcessQueue()
    {
      lock (stateQueue)
      {
        // Only one post is in flight: the next is dequeued when the previous one finishes, whether
        // it succeeded or failed, until the queue is empty or Dispose is called.
        if (!isDisposed && stateQueue.Count > 0 && !isSending)
        {
          isSending = true;

          Http.DefaultClient.PostStringAsync(uri, stateQueue.Dequeue()).ContinueWith(task =>
          {
            isSending = false;

            if (!isDisposed)
            {
              ProcessQueue();
            }
          });
        }
      }
    }
  }
}
