/*
 * Keeps text messages flowing across reconnects by wrapping an exchangeable underlying socket
 * session. Outgoing strings become sequence-numbered envelopes that wait in a queue until the peer
 * acknowledges them. When a new connection is assigned through Session, the queue is replayed in
 * order and any recorded close is repeated. Incoming envelopes are acknowledged and delivered
 * once, by sequence number. Non-normal closes only detach the connection, and CheckOnline drops
 * stalled connections and ends long-offline sessions; when both locks are held, syncSession is
 * always taken before queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace RenriNex.Remoting.Server
{
    public class ResumableWebSocketSession : ISocketServerSession
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ResumableWebSocketSession));

        private readonly string id = Guid.NewGuid().ToString();
        /// <summary>
        /// Unacknowledged outgoing envelopes in send order; its lock also guards seqNumberServer
        /// and writes to the close fields.
        /// </summary>
        private readonly Queue<ResumableQueueItem> queue = new Queue<ResumableQueueItem>();
        private readonly object syncSession = new object();
        private readonly TimeSpan timeoutOnline = TimeSpan.FromSeconds(30);
        private readonly TimeSpan timeoutOffline = TimeSpan.FromMinutes(30);

        private ISocketServerSession session;
        /// <summary>
        /// Next number to assign, so the queue holds numbers seqNumberServer - queue.Count through
        /// seqNumberServer - 1.
        /// </summary>
        private int seqNumberServer;
        /// <summary>
        /// Highest sequence number delivered from the peer; -1 lets an envelope numbered 0 through.
        /// </summary>
        private int seqNumberClient = -1;
        private bool closed;
        private int closeCode;
        private string closeMessage;
        /// <summary>
        /// Time of the last Session assignment, from which CheckOnline measures the offline period.
        /// </summary>
        private DateTime dateTimeOffline;

        public event EventHandler<ValueEventArgs<string>> MessageReceived;

        public event EventHandler<ValueEventArgs<SocketSessionCloseReason>> Closed;

        public event EventHandler IsOfflineChanged;

        internal string Id
        {
            get
            {
                return id;
            }
        }

        public bool IsOffline
        {
            get
            {
                return session == null;
            }
        }

        public IPAddress IPAddress
        {
            get
            {
                lock (syncSession)
                {
                    return session != null ? session.IPAddress : null;
                }
            }
        }

        internal ISocketServerSession Session
        {
            get
            {
                return session;
            }
            set
            {
                lock (syncSession)
                {
                    // The old connection's handlers are removed first so its events no longer
                    // reach this instance.
                    if (session != null)
                    {
                        session.MessageReceived -= session_MessageReceived;
                        session.Closed -= session_Closed;
                    }

                    session = value;

                    if (session != null)
                    {
                        session.MessageReceived += session_MessageReceived;
                        session.Closed += session_Closed;

                        lock (queue)
                        {
                            // Every unacknowledged envelope is resent in order, and holding the
                            // queue lock keeps Send from enqueueing in between.
                            foreach (ResumableQueueItem item in queue)
                            {
                                session.Send(item.Envelope);
                                log.Debug("Sent");
                            }

                            // A close recorded earlier, for example while offline, is applied to
                            // the new connection too.
                            if (closed)
                                session.Close(closeCode, closeMessage);
                        }
                    }

                    // Set on attach and detach alike, so the offline timer restarts on every
                    // change.
                    dateTimeOffline = DateTime.Now;
                }

                // Raised outside the lock on every assignment, even if the same session is
                // assigned again.
                SafeHelper.InvokeSafe(IsOfflineChanged, this);
            }
        }

        public void Send(string message)
        {
            string envelope;

            lock (queue)
            {
                log.DebugFormat("Enqueueing {0}", seqNumberServer);
                // Numbering and enqueueing share one lock so envelopes enter the queue in sequence
                // order.
                envelope = new ResumableEnvelope { SeqNumber = seqNumberServer++, Payload = message }.ToString();
                queue.Enqueue(new ResumableQueueItem(envelope));
            }

            lock (syncSession)
            {
                // While offline the envelope just waits in the queue for the next Session
                // assignment.
                if (session != null)
                {
                    session.Send(envelope);
                    log.Debug("Sent");
                }
            }
        }

        public void Send(byte[] data, int offset, int length)
        {
            // Binary data bypasses envelopes and the queue: it is sent only while connected and is
            // not replayed after a reconnect.
            lock (syncSession)
            {
                if (session != null)
                    session.Send(data, offset, length);
            }
        }

        public void Close(int code, string message = "")
        {
            lock (queue)
            {
                // Recorded so that a later Session assignment repeats the close on the new
                // connection.
                closed = true;
                closeCode = code;
                closeMessage = message;
            }

            lock (syncSession)
            {
                if (session != null)
                    session.Close(code, message);
            }
        }

        private void session_MessageReceived(object sender, ValueEventArgs<string> e)
        {
            try
            {
                ResumableEnvelope envelope = ResumableEnvelope.FromString(e.Value);

                if (envelope.Ack)
                {
                    log.DebugFormat("Received Ack {0}", envelope.SeqNumber);

                    lock (queue)
                    {
                        // Acks for numbers not yet issued are ignored.
                        if (envelope.SeqNumber < seqNumberServer)
                        {
                            // Dequeues while the front envelope's number, seqNumberServer -
                            // queue.Count, is at most the acked number: with seqNumberServer 5 and
                            // entries 2, 3, 4, an ack of 3 removes 2 and 3 and keeps 4.
                            while (queue.Count > 0 && seqNumberServer - queue.Count <= envelope.SeqNumber)
                                queue.Dequeue();
                        }
                    }

                    return;
                }

                lock (syncSession)
                {
                    // Every data envelope is acknowledged, duplicates included, so a replayed
                    // envelope is still confirmed.
                    if (session != null)
                        session.Send(new ResumableEnvelope { SeqNumber = envelope.SeqNumber, Ack = true }.ToString());
                }

                // Only newer numbers are delivered; envelopes replayed after a reconnect with a
                // number already seen are dropped.
                if (envelope.SeqNumber > seqNumberClient)
                {
                    seqNumberClient = envelope.SeqNumber;
                    MessageReceived(this, new ValueEventArgs<string>(envelope.Payload));
                }
            }
            catch (FormatException ex)
            {
                // A malformed envelope ends the session with code 3902 and the parse error text,
                // recorded like Close so a reconnect repeats it.
                lock (queue)
                {
                    closed = true;
                    closeCode = 3902;
                    closeMessage = ex.Message;
                }

                lock (syncSession)
                {
                    if (session != null)
                        session.Close(closeCode, closeMessage);
                }
            }
        }

        private void session_Closed(object sender, ValueEventArgs<SocketSessionCloseReason> e)
        {
            // Only a normal close ends this session; any other reason just detaches the
            // connection, leaving it offline until a new Session is assigned.
            if (e.Value == SocketSessionCloseReason.Normal)
            {
                SafeHelper.InvokeSafe(Closed, this, e);
                return;
            }

            Session = null;
        }

        /// <summary>
        /// First, if any queued envelope has waited over 30 seconds for an ack and a connection
        /// exists, that connection is closed with code 3906 and detached. Then, if offline for more
        /// than 30 minutes, the session is marked closed with code 3900 and Closed is raised as
        /// Normal.
        /// </summary>
        internal void CheckOnline()
        {
            bool timedOut = false;

            lock (queue)
            {
                if (queue.Any(item => DateTime.Now - item.TimeStamp > timeoutOnline))
                    timedOut = true;
            }

            if (timedOut && session != null)
            {
                lock (syncSession)
                {
                    if (session != null)
                        session.Close(3906, "");
                }

                // Detaching resets dateTimeOffline, so the 30-minute limit counts from this
                // moment.
                Session = null;
            }

            bool expired = false;

            lock (syncSession)
            {
                expired = session == null && DateTime.Now - dateTimeOffline > timeoutOffline;

                lock (queue)
                {
                    if (expired)
                    {
                        closed = true;
                        closeCode = 3900;
                    }
                }
            }

            if (expired)
                Closed(this, new ValueEventArgs<SocketSessionCloseReason>(SocketSessionCloseReason.Normal));
        }
    }

    /// <summary>
    /// An envelope plus its enqueue time, which CheckOnline compares against the 30-second ack
    /// timeout.
    /// </summary>
    internal class ResumableQueueItem
    {
        internal ResumableQueueItem(string envelope)
            : this(envelope, DateTime.Now)
        {
        }

        internal ResumableQueueItem(string envelope, DateTime timeStamp)
        {
            Envelope = envelope;
            TimeStamp = timeStamp;
        }

        internal string Envelope { get; }

        internal DateTime TimeStamp { get; }
    }
}
