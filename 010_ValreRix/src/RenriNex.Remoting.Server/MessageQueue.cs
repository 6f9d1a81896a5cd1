/*
 * Runs actions on one dedicated background STA thread that takes them from a blocking queue, in
 * the style of a WPF dispatcher. Other threads post work with BeginInvoke, or post it and wait
 * with Invoke. The queue thread can open nested loops with PushFrame; these are kept on a stack of
 * frames, and each loop ends when its Continue flag is cleared. A loop rereads the flag only after
 * taking an item, so clearing it also posts an empty action to wake the loop. InvokeBegin and
 * InvokeEnd bracket each queued action, and an exception that escapes the outermost loop is
 * reported through ExceptionThrown.
 */
namespace RenriNex.Remoting.Server
{
    using log4net;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Meldungsverarbeitung via WPF.
    /// </summary>
    public class MessageQueue : IMessageQueue
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MessageQueue));
        /// <summary>
        /// Set only on the queue thread, so comparing it with this tells whether the caller is
        /// already running on this queue's thread.
        /// </summary>
        [ThreadStatic]
        private static MessageQueue current;
        /// <summary>
        /// Signalled once the new thread has stored itself in current; Run waits on it.
        /// </summary>
        private readonly ManualResetEvent initialized = new ManualResetEvent(false);
        private readonly Thread thread;
        /// <summary>
        /// Nested message loops, innermost on top. Enumerating a Stack yields the top first, so
        /// Last() is the outermost loop and Take(Count - 1) skips it.
        /// </summary>
        private readonly Stack<Frame> frames = new Stack<Frame>();
        private readonly ConcurrentDualQueue<Action> queue = new ConcurrentDualQueue<Action>();
        /// <summary>
        /// Wraps the dual queue, so Take blocks until an item is available; each item carries its
        /// priority tag next to the action.
        /// </summary>
        private readonly BlockingCollection<KeyValuePair<DualQueuePriority, Action>> blockingQueue;
        /// <summary>
        /// Time at which the current action began, used by OnInvokeEnd to log its duration.
        /// </summary>
        private DateTime start;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public MessageQueue()
        {
            this.blockingQueue = new BlockingCollection<KeyValuePair<DualQueuePriority, Action>>(this.queue);
            this.thread = new Thread(
                () =>
                {
                    MessageQueue.current = this;
                    this.initialized.Set();
                    try
                    {
                        // Installs a context built on this queue as the thread's
                        // SynchronizationContext before the outermost loop starts.
                        SynchronizationContext.SetSynchronizationContext(new RemotingSynchronizationContext(this));
                        this.PushFrameInternal();
                    }
                    catch (Exception ex)
                    {
                        // An exception that leaves the loop ends the thread; it is handed to
                        // ExceptionThrown instead of going unhandled and ending the process.
                        this.ExceptionThrown.InvokeSafe(this, new ValueEventArgs<Exception>(ex));
                    }
                });
            // Single-threaded apartment; background, so the thread does not keep the process
            // alive.
            this.thread.SetApartmentState(ApartmentState.STA);
            this.thread.IsBackground = true;
        }

        /// <summary>
        /// Event Fehler aufgetreten
        /// </summary>
        public event EventHandler<ValueEventArgs<Exception>> ExceptionThrown;

        /// <summary>
        /// Event Nachricht wird ausgeführt
        /// </summary>
        public event EventHandler InvokeBegin;

        /// <summary>
        /// Event Nachricht wurde ausgeführt
        /// </summary>
        public event EventHandler InvokeEnd;

        /// <summary>
        /// Meldungsverarbeitung starten
        /// </summary>
        public void Run()
        {
            this.thread.Start();
            // Returns only after the thread has registered itself as current. Actions posted
            // before the loop starts stay queued until the loop takes them.
            this.initialized.WaitOne();
        }

        /// <summary>
        /// Meldungsverarbeitung des ersten Frame beenden
        /// </summary>
        public void Shutdown()
        {
            // Last() is the bottom of the stack, which is the outermost loop. If no frame is
            // running yet, the call does nothing.
            if (this.frames.Count > 0)
            {
                this.frames.Last().Continue = false;
            }
        }

        /// <summary>
        /// Aktion in Queue absetzen
        /// </summary>
        /// <param name="action">Aktion</param>
        public void BeginInvoke(Action action)
        {
            // Work posted from the queue thread itself is tagged High and work from any other
            // thread is tagged Low. Both are wrapped so that InvokeBegin and InvokeEnd fire around
            // the action, even when it throws.
            if (MessageQueue.current == this)
            {
                this.blockingQueue.Add(
                    new KeyValuePair<DualQueuePriority, Action>(
                        DualQueuePriority.High,
                        () =>
                        {
                            this.OnInvokeBegin();
                            try
                            {
                                action();
                            }
                            finally
                            {
                                this.OnInvokeEnd();
                            }
                        }));
            }
            else
            {
                this.blockingQueue.Add(new KeyValuePair<DualQueuePriority, Action>(
                    DualQueuePriority.Low, 
                    () =>
                    {
                        this.OnInvokeBegin();
                        try
                        {
                            action();
                        }
                        finally
                        {
                            this.OnInvokeEnd();
                        }
                    }));
            }
        }

        /// <summary>
        /// Aktion in Queue absetzen und warten bis Aktion ausgeführt ist
        /// </summary>
        /// <param name="action">Aktion</param>
        public void Invoke(Action action)
        {
            // On the queue thread the action runs inline, because waiting for the queue here would
            // block the only thread that can run it.
            if (MessageQueue.current == this)
            {
                action();
            }
            else
            {
                // Set in the finally block, so the caller is released even when the action throws;
                // the exception itself surfaces on the queue thread, not here.
                ManualResetEvent hasRun = new ManualResetEvent(false);
                this.blockingQueue.Add(new KeyValuePair<DualQueuePriority, Action>(
                    DualQueuePriority.Low,
                    () =>
                    {
                        this.OnInvokeBegin();
                        try
                        {
                            action();
                        }
                        finally
                        {
                            this.OnInvokeEnd();
                            hasRun.Set();
                        }
                    }));

                hasRun.WaitOne();
            }
        }

        /// <summary>
        /// Frame in einem Frame laden
        /// </summary>
        public void PushFrame()
        {
            // The outer action counts as ended while the nested loop runs its own actions. It is
            // marked as begun again once the loop returns, even after an exception.
            this.InvokeEnd.InvokeSafe(this);
            try
            {
                this.PushFrameInternal();
            }
            finally
            {
                this.InvokeBegin.InvokeSafe(this);
            }
        }

        /// <summary>
        /// Frame beenden. Wird beim letzten Frame die Meldungsverarbeitung beendet.
        /// </summary>
        public void PopFrame()
        {
            // Stops the innermost loop; Peek throws InvalidOperationException if no loop is
            // running.
            this.frames.Peek().Continue = false;
        }

        /// <summary>
        /// Alle weiteren Frame beenden
        /// </summary>
        public void PopAllFrames()
        {
            if (MessageQueue.current == this)
            {
                // Stops every loop except the outermost. Example: with three frames, Take(2)
                // covers the two nested ones. With an empty stack, Take(-1) yields nothing.
                foreach (var frame in this.frames.Take(this.frames.Count - 1))
                {
                    frame.Continue = false;
                }
            }
            else
            {
                // From any other thread, the call is re-run on the queue thread and waited for,
                // because the frame stack has no locking.
                this.Invoke(() => this.PopAllFrames());
            }
        }

        /// <summary>
        /// Nachricht wird ausgeführt
        /// </summary>
        protected void OnInvokeBegin()
        {
            log.Debug("--------------------------------------------------------------------");
            this.start = DateTime.Now;
            log.DebugPrefix("Start", "{0}.{1}", this.start.ToLongTimeString(), this.start.Millisecond);
            this.InvokeBegin.InvokeSafe(this);
        }

        /// <summary>
        /// Nachricht wurde ausgeführt
        /// </summary>
        protected void OnInvokeEnd()
        {
            this.InvokeEnd.InvokeSafe(this);
            log.DebugPrefix("Dauer", "{0} ms", (DateTime.Now - this.start).TotalMilliseconds);
            log.Debug("--------------------------------------------------------------------");
        }

        private void PushFrameInternal()
        {
            var frame = new Frame(this);
            this.frames.Push(frame);
            // Continue is checked only between items, so a stopped loop finishes the action it is
            // running first.
            while (frame.Continue)
            {
                // Each item runs on this thread; an exception from it leaves this method and the
                // loop.
                var action = this.blockingQueue.Take().Value;
                action();
            }
            this.frames.Pop();
        }

        /// <summary>
        /// Frame
        /// </summary>
        private class Frame
        {
            private readonly MessageQueue messageQueue;
            private bool @continue = true;

            /// <summary>
            /// Konstruktor
            /// </summary>
            /// <param name="messageQueue">Meldungsverarbeitung</param>
            public Frame(MessageQueue messageQueue)
            {
                this.messageQueue = messageQueue;
            }

            public bool Continue
            {
                get
                {
                    return this.@continue;
                }

                set
                {
                    this.@continue = value;
                    // The empty action wakes a loop that is blocked in Take, so it rereads the
                    // flag.
                    this.messageQueue.BeginInvoke(() => { });
                }
            }
        }
    }
}
