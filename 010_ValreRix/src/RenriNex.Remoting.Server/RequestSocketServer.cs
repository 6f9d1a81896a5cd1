/*
 * Emulates socket sessions over separate requests. A client opens a session, pushes messages with
 * send requests and fetches server messages by polling receive requests, each addressed by a
 * random session id. The server keeps the id-to-session map under a lock. Each Session queues
 * outgoing text and holds at most one pending receive request as a TaskCompletionSource. A held
 * poll is answered with the next message, with null after 20 seconds, or with
 * SessionClosedException once the session is closed and drained. A session that sees no new poll
 * for 60 seconds raises Closed and removes itself.
 */
namespace RenriNex.Remoting.Server
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using log4net;

    public class RequestSocketServer : ISocketServer
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Every access goes through lock(sessions); an unknown id makes GetSession throw
        /// SessionNotFoundException.
        /// </summary>
        private readonly IDictionary<int, Session> sessions = new Dictionary<int, Session>();
        /// <summary>
        /// Shared cryptographic random source for session ids.
        /// </summary>
        private static readonly RandomNumberGenerator sessionIdGenerator = RandomNumberGenerator.Create();

        public event EventHandler<SocketSessionCreatedEventArgs> SessionCreated;

        public int ProcessRequestOpen(string initMessage, IPAddress ipAddress)
        {
            var session = this.AddNewSession(ipAddress);
            // Subscribers receive the session and the raw init message; the id is returned only
            // after they have run.
            if (this.SessionCreated != null)
            {
                this.SessionCreated(this, new SocketSessionCreatedEventArgs(session, initMessage));
            }

            return session.Id;
        }

        public void ProcessRequestSend(int id, string message)
        {
            var session = this.GetSession(id);
            session.ProcessRequestSend(message);
        }

        /// <summary>
        /// Completes with the next message, or with null when the poll times out or the session is
        /// closed by request; faults with SessionClosedException after Close has drained the queue.
        /// </summary>
        public async Task<string> ProcessRequestReceiveAsync(int sessionId)
        {
            var session = this.GetSession(sessionId);
            return await session.ProcessRequestReceive();
        }

        public void ProcessRequestClose(int id)
        {
            var session = this.GetSession(id);
            // The session is closed before it leaves the map, so a waiting poll is first released
            // with null.
            session.ProcessRequestClose();
            this.RemoveSession(session);
        }

        public void RemoveSession(int id)
        {
            var session = this.GetSession(id);
            this.RemoveSession(session);
        }

        private Session GetSession(int id)
        {
            lock (this.sessions)
            {
                Session session;
                if (this.sessions.TryGetValue(id, out session))
                {
                    return session;
                }

                throw new SessionNotFoundException();
            }
        }

        private Session AddNewSession(IPAddress ipAddress)
        {
            lock (this.sessions)
            {
                int sessionId;
                do
                {
                    // Retries until the id is non-zero and not in use, so zero is never handed
                    // out.
                    sessionId = CreateSessionId();
                }
                while (sessionId == 0 || this.sessions.ContainsKey(sessionId));

                var session = new Session(this, sessionId, ipAddress);
                this.sessions.Add(sessionId, session);

                return session;
            }
        }

        private static int CreateSessionId()
        {
            var bytes = new byte[4];
            sessionIdGenerator.GetBytes(bytes);
            // The mask clears the sign bit, giving 0 to int.MaxValue. Example: bytes that read as
            // -5 become 2147483643.
            return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
        }

        private void RemoveSession(Session session)
        {
            lock (this.sessions)
            {
                this.sessions.Remove(session.Id);
            }
        }

        public class Session : ISocketServerSession
        {
            private readonly RequestSocketServer server;
            private readonly object sync = new object();
            /// <summary>
            /// Outgoing messages waiting for a poll; guarded by sync, like receiveRequest and both
            /// timers.
            /// </summary>
            private readonly Queue<string> messagesToSend = new Queue<string>();

            private bool isClosed;
            /// <summary>
            /// The one receive request currently held open, or null.
            /// </summary>
            private TaskCompletionSource<string> receiveRequest;
            /// <summary>
            /// timer ends the held poll after 20 s; timerNextReceiveRequest closes the session when
            /// no poll arrives within 60 s.
            /// </summary>
            private Timer timer;
            private Timer timerNextReceiveRequest;

            public Session(RequestSocketServer server, int id, IPAddress ipAddress)
            {
                this.server = server;
                this.Id = id;
                this.IPAddress = ipAddress;
                // The idle timer starts at creation, so a client that never polls loses its
                // session after 60 s.
                this.StartTimerNextReceiveRequest();
            }

            public event EventHandler<ValueEventArgs<string>> MessageReceived;

            public event EventHandler<ValueEventArgs<SocketSessionCloseReason>> Closed;

            public event EventHandler IsOfflineChanged { add { } remove { } }

            public bool IsOffline
            {
                get
                {
                    throw new NotImplementedException();
                }
            }

            public int Id { get; }

            public IPAddress IPAddress { get; }

            public void Close(int code = 1000, string message = "")
            {
                lock (this.sync)
                {
                    this.isClosed = true;
                    // A held poll is answered at once: with a still-queued message if there is
                    // one, otherwise with SessionClosedException.
                    if (this.receiveRequest != null)
                    {
                        this.ProcessRequestReceive(this.receiveRequest);
                    }
                }
            }

            public void Send(string message)
            {
                lock (this.sync)
                {
                    this.messagesToSend.Enqueue(message);
                    // If a poll is held open, the message is handed over at once; otherwise it
                    // waits for the next poll.
                    if (this.receiveRequest != null)
                    {
                        this.ProcessRequestReceive(this.receiveRequest);
                    }
                }
            }

            public void Send(byte[] data, int offset, int length)
            {
                throw new NotImplementedException();
            }

            public void ProcessRequestSend(string message)
            {
                // Raised on the caller's thread, outside the lock.
                if (this.MessageReceived != null)
                {
                    this.MessageReceived(this, new ValueEventArgs<string>(message));
                }
            }

            /// <summary>
            /// Creates a fresh request and runs it through the shared path, so it may already be
            /// complete when its Task is returned.
            /// </summary>
            public Task<string> ProcessRequestReceive()
            {
                lock (this.sync)
                {
                    var taskCompletionSource = new TaskCompletionSource<string>();
                    this.ProcessRequestReceive(taskCompletionSource);
                    return taskCompletionSource.Task;
                }
            }

            public void ProcessRequestClose()
            {
                lock (this.sync)
                {
                    // Both timers are stopped so that neither can later raise Closed or remove the
                    // session; a held poll returns null.
                    if (this.timerNextReceiveRequest != null)
                    {
                        this.timerNextReceiveRequest.Dispose();
                    }

                    if (this.timer != null)
                    {
                        this.timer.Dispose();
                    }

                    if (this.receiveRequest != null)
                    {
                        this.receiveRequest.SetResult(null);
                        this.receiveRequest = null;
                    }
                }

                // Raised after the lock is released, so handlers do not run inside it.
                this.RaiseClosed();
            }

            private void ProcessRequestReceive(TaskCompletionSource<string> receiveRequest)
            {
                // Any poll counts as activity and cancels the idle timer; the timer is restarted
                // once this poll is answered.
                if (this.timerNextReceiveRequest != null)
                {
                    this.timerNextReceiveRequest.Dispose();
                }

                // A queued message takes precedence over the closed state, so messages sent before
                // Close are still delivered. A held request, if any, is cleared together with its
                // timer, and the idle timer starts again.
                if (this.messagesToSend.Count > 0)
                {
                    var message = this.messagesToSend.Dequeue();
                    receiveRequest.SetResult(message);
                    if (this.receiveRequest != null)
                    {
                        if (this.timer != null)
                        {
                            this.timer.Dispose();
                        }

                        this.receiveRequest = null;
                    }

                    this.StartTimerNextReceiveRequest();
                    return;
                }

                // Closed and drained: the poll faults with SessionClosedException, and no idle
                // timer is restarted.
                if (this.isClosed)
                {
                    if (this.receiveRequest != null)
                    {
                        if (this.timer != null)
                        {
                            this.timer.Dispose();
                        }

                        this.receiveRequest = null;
                    }

                    receiveRequest.TrySetException(new SessionClosedException());
                    return;
                }

                if (this.timer != null)
                {
                    this.timer.Dispose();
                }

                // Only one poll is held at a time, so an earlier one is answered with null.
                // TrySetResult tolerates a request that its own timer already completed.
                if (this.receiveRequest != null)
                {
                    this.receiveRequest.TrySetResult(null);
                }

                // After 20 s the poll returns null. TrySetResult fails if the poll was already
                // answered; only if it is still the held one is it cleared and the idle timer
                // restarted. The callback runs on a thread-pool thread, hence the lock.
                this.timer = new Timer(
                    state =>
                    {
                        lock (this.sync)
                        {
                            if (receiveRequest.TrySetResult(null) && this.receiveRequest == receiveRequest)
                            {
                                this.receiveRequest = null;
                                this.StartTimerNextReceiveRequest();
                            }
                        }
                    },
                    null,
                    System.TimeSpan.FromSeconds(20),
                    Timeout.InfiniteTimeSpan);

                this.receiveRequest = receiveRequest;
            }

            private void RaiseClosed()
            {
                if (this.Closed != null)
                {
                    this.Closed(this, new ValueEventArgs<SocketSessionCloseReason>(SocketSessionCloseReason.Normal));
                }
            }

            /// <summary>
            /// Fires once after 60 s on a thread-pool thread: raises Closed, then removes the
            /// session from the server.
            /// </summary>
            private void StartTimerNextReceiveRequest()
            {
                this.timerNextReceiveRequest = new Timer(
                    state =>
                    {
                        try
                        {
                            this.RaiseClosed();
                            this.server.RemoveSession(this.Id);
                        }
                        catch (SessionNotFoundException)
                        {
                            // Die Session wurde in der Zwischenzeit vom Client beendet
                        }
                    }, null, System.TimeSpan.FromSeconds(60), Timeout.InfiniteTimeSpan);
            }
        }

        public class SessionNotFoundException : Exception
        {
        }

        public class SessionClosedException : Exception
        {
        }
    }
}
