/*
 * Thread-safe FIFO queue whose Dequeue blocks until an element arrives or the queue is disposed,
 * using the inner queue itself as the monitor.
 */
using System.Collections.Generic;
using System.Threading;

namespace ValreRix {
  public class BlockingQueue<T> {
    private readonly Queue<T> queue = new Queue<T>();
    private bool isDisposed;

    public void Enqueue(T element) {
      lock (queue) {
        queue.Enqueue(element);
        Monitor.Pulse(queue);
      }
    }

    public void EnqueueAndWait(T element) {
      lock (queue) {
        queue.Enqueue(element);
        Monitor.Pulse(queue);
        // Waits until consumers have drained the whole queue, not just this one element.
        while (queue.Count > 0) {
          Monitor.Wait(queue);
        }
      }
    }

    public T Dequeue() {
      lock (queue) {
        while (queue.Count == 0 && !isDisposed) {
          Monitor.Wait(queue);
        }
        // After disposal with nothing left, returns default(T) instead of blocking.
        T element = queue.Count > 0 ? queue.Dequeue() : default(T);
        Monitor.PulseAll(queue);
        return element;
      }
    }

    public void Dispose() {
      lock (queue) {
        isDisposed = true;
        Monitor.Pulse(queue);
      }
    }
  }
}
