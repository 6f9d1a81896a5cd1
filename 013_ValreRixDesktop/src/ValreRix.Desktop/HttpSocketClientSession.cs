/*
 * Emulates a two-way socket over plain HTTP POSTs. Run posts an init message to "open" and keeps
 * the returned string as the session id. It then long-polls "receive/{id}" in a loop and raises
 * MessageReceived for each non-empty reply. Send queues outgoing text, and ProcessQueue posts it
 * one message at a time to "send/{id}". Every continuation runs on the synchronization context
 * captured when it is scheduled, so the queue and flags are touched from that context, and Run
 * must be called where one exists. The task from Run ends normally when the server reports the
 * session gone, and faults on other errors; connect failures are retried after one second.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using RenriNex;
using log4net;

namespace ValreRix.Desktop
{
    public class HttpSocketClientSession
    {
        private readonly Uri url;
        /// <summary>
        /// Null until the open post succeeds; ProcessQueue does not send while it is null, so
        /// messages sent earlier stay queued.
        /// </summary>
        private string id;
        private bool isOnline;
        /// <summary>
        /// Keeps at most one send post in flight, so messages reach the server in queue order.
        /// </summary>
        private bool isSending;
        /// <summary>
        /// Never cleared once set: Run then throws, Send drops messages, and pending continuations
        /// do nothing.
        /// </summary>
        private bool isClosed;

        /// <summary>
        /// The head of the queue is the message currently being posted; it is removed only after a
        /// successful post, so a failed attempt resends the same message.
        /// </summary>
        private readonly Queue<string> messagesToSend = new Queue<string>();
        private readonly TaskCompletionSource<object> runCompletionSource = new TaskCompletionSource<object>();

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public HttpSocketClientSession(Uri url)
        {
            this.url = url;
        }

        public event EventHandler<MessageEventArgs> MessageReceived;
        public event EventHandler IsOnlineChanged;

        public bool IsOnline
        {
            get => isOnline;
            // Raises IsOnlineChanged only on a real change, so repeated successful polls that keep
            // setting true stay silent.
            private set
            {
                if (value != isOnline)
                {
                    isOnline = value;
                    IsOnlineChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Task Run(string initMessage)
        {
            if (isClosed)
            {
                throw new InvalidOperationException("Geschlossene HttpSocketClientSession kann nicht erneut geöffnet werden.");
            }

            HttpClientHelper.PostStringAsync(Http.DefaultClient, new Uri(url, "open"), initMessage)
                            .ContinueWith(post =>
                            {
                                IsOnline = !post.IsFaulted;
                                try
                                {
                                    // If the open post faulted, reading Result throws
                                    // AggregateException, so a failed open faults the Run task
                                    // instead of retrying.
                                    id = post.Result;
                                    // Starts the receive loop; the Run task stays pending while
                                    // polling continues.
                                    Receive();
                                }
                                catch (AggregateException e)
                                {
                                    runCompletionSource.SetException(e.GetBaseException());
                                }
                            },
                            TaskScheduler.FromCurrentSynchronizationContext());
            return runCompletionSource.Task;
        }

        public void Send(string message)
        {
            if (!isClosed)
            {
                messagesToSend.Enqueue(message);
                ProcessQueue();
            }
        }

        /// <summary>
        /// Sets isClosed first so in-flight send and receive continuations ignore their results;
        /// the close post is not awaited.
        /// </summary>
        public void CloseAsync()
        {
            isClosed = true;
            if (isOnline)
            {
                HttpClientHelper.PostStringAsync(Http.DefaultClient, new Uri(url, "close/" + id), "");
            }
            IsOnline = false;
        }
        /// <summary>
        /// Blocks the caller on a synchronous close post; the id is posted only if the session is
        /// currently online.
        /// </summary>
        public void Close()
        {
            isClosed = true;
            if (isOnline)
            {
                Http.WebRequestClient.PostString(new Uri(url, "close/" + id), "");
            }
            IsOnline = false;
        }

        private void ProcessQueue()
        {
            // All four conditions must hold: not closed, an id from open, no post already in
            // flight, and something queued.
            if (!isClosed && id != null && !isSending && messagesToSend.Count > 0)
            {
                isSending = true;
                // Peek, not Dequeue: the message leaves the queue only in the success path below.
                HttpClientHelper.PostStringAsync(Http.DefaultClient, new Uri(url, "send/" + id), messagesToSend.Peek())
                                .ContinueWith(post =>
                                {
                                    if (!isClosed)
                                    {
                                        IsOnline = !post.IsFaulted;

                                        try
                                        {
                                            if (post.IsFaulted)
                                            {
                                                // Rethrows the AggregateException so the filtered
                                                // catches below pick the handling by its base
                                                // exception.
                                                throw post.Exception;
                                            }
                                            messagesToSend.Dequeue();
                                            isSending = false;
                                            ProcessQueue();
                                        }
                                        catch (AggregateException e) when (e.GetBaseException() is ConnectFailureException)
                                        {
                                            // Releases the send flag and retries the same head
                                            // message after one second, again on the captured
                                            // context.
                                            isSending = false;
                                            IsOnline = false;
                                            TaskHelper.Delay(TimeSpan.FromSeconds(1))
                                                      .ContinueWith(delay => { ProcessQueue(); },
                                                                    TaskScheduler.FromCurrentSynchronizationContext());
                                        }
                                        catch (AggregateException e) when (e.GetBaseException() is ProtocolErrorGoneException)
                                        {
                                            // The server no longer knows the session, which ends
                                            // Run normally rather than as an error.
                                            runCompletionSource.SetResult(null);
                                        }
                                        catch (AggregateException e)
                                        {
                                            runCompletionSource.SetException(e.GetBaseException());
                                        }
                                    }
                                },
                                TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Each completed poll schedules the next through a continuation, so the loop does not grow
        /// the call stack.
        /// </summary>
        private void Receive()
        {
            if (!isClosed)
            {
                HttpClientHelper.PostStringAsync(Http.DefaultClient, new Uri(url, "receive/" + id), "")
                                .ContinueWith(post =>
                                {
                                    if (!isClosed)
                                    {
                                        IsOnline = !post.IsFaulted;

                                        try
                                        {
                                            // Reading Result on a faulted post throws
                                            // AggregateException into the catches below; an empty
                                            // reply means the poll returned with no message, and
                                            // polling simply continues.
                                            if (!string.IsNullOrEmpty(post.Result))
                                            {
                                                // Subscriber exceptions are logged and swallowed so
                                                // a failing handler cannot stop the receive loop.
                                                try
                                                {
                                                    log.Info("Message received: " + post.Result);
                                                    MessageReceived?.Invoke(this, new MessageEventArgs(post.Result));
                                                }
                                                catch (Exception e)
                                                {
                                                    log.Error(e.Message, e);
                                                }
                                            }

                                            IsOnline = true;
                                            Receive();
                                        }
                                        catch (AggregateException e) when (e.GetBaseException() is ConnectFailureException)
                                        {
                                            // A connect failure only marks the session offline and
                                            // polls again after one second.
                                            log.Debug(e.Message, e);
                                            IsOnline = false;
                                            TaskHelper.Delay(TimeSpan.FromSeconds(1))
                                                      .ContinueWith(delay => { Receive(); },
                                                                    TaskScheduler.FromCurrentSynchronizationContext());
                                        }
                                        catch (AggregateException e) when (e.GetBaseException() is ProtocolErrorGoneException)
                                        {
                                            runCompletionSource.SetResult(null);
                                        }
                                        catch (AggregateException e)
                                        {
                                            runCompletionSource.SetException(e.GetBaseException());
                                        }
                                        catch (Exception e)
                                        {
                                            // Any exception that is not an AggregateException from
                                            // this block also faults the Run task.
                                            runCompletionSource.SetException(e);
                                        }
                                    }
                                },
                                TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Carries one received message as the raw string the server returned.
        /// </summary>
        public class MessageEventArgs : EventArgs
        {
            public MessageEventArgs(string message)
            {
                Message = message;
            }

            public string Message { get; }
        }
    }
}
