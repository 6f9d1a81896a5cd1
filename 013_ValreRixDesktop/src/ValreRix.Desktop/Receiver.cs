/*
 * Keeps one HttpSocketClientSession under "desktopsocket/" of the base URI and opens it with the
 * desktop ids serialized as JSON. It re-raises the session's message and online events with itself
 * as sender. It turns the end of the Run task into Closed on a normal end or Failed on an error.
 * Start may be called again to replace the session, and Stop closes it synchronously.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading.Tasks;
using RenriNex;
using log4net;

namespace ValreRix.Desktop
{
    public class Receiver
    {
        private readonly Uri baseUri;
        private readonly IEnumerable<Guid> desktopIds;
        /// <summary>
        /// Limits error logging to the first failure until the session is online again.
        /// </summary>
        private bool hasLoggedException;
        private HttpSocketClientSession session;

        public Receiver(Uri baseUri, IEnumerable<Guid> desktopIds)
        {
            this.baseUri = baseUri;
            this.desktopIds = desktopIds;
        }


        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler<HttpSocketClientSession.MessageEventArgs> MessageReceived;
        public event EventHandler IsOnlineChanged;
        public event EventHandler Closed;
        public event EventHandler Failed;

        /// <summary>
        /// False before the first Start.
        /// </summary>
        public bool IsOnline => session?.IsOnline ?? false;

        public void Start()
        {
            // Detaches the previous session's handlers so only the newest session reaches
            // subscribers; the old session is not closed here.
            if (session != null)
            {
                session.IsOnlineChanged -= Client_IsOnlineChanged;
                session.MessageReceived -= Client_MessageReceived;
            }

            // The trailing slash matters: without it, "open" would replace "desktopsocket" instead
            // of being appended to it.
            session = new HttpSocketClientSession(new Uri(baseUri, "desktopsocket/"));
            session.IsOnlineChanged += Client_IsOnlineChanged;
            session.MessageReceived += Client_MessageReceived;

            session.Run(Newtonsoft.Json.JsonConvert.SerializeObject(desktopIds))
                   .ContinueWith(task =>
                   {
                       try
                       {
                           if (task.IsFaulted)
                           {
                               // Rethrows the AggregateException so a faulted Run is handled by
                               // the catch below.
                               throw task.Exception;
                           }

                           Closed?.Invoke(this, EventArgs.Empty);
                       }
                       catch (AggregateException e)
                       {
                           if (!hasLoggedException)
                           {
                               hasLoggedException = true;
                               log.Error(e.GetBaseException());
                           }

                           // Raised on every failure, even when logging is skipped.
                           Failed?.Invoke(this, EventArgs.Empty);
                       }
                   }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void Stop()
        {
            if (session != null)
            {
                try
                {
                    // Close blocks on an HTTP post; any error it throws is only logged at Info
                    // level.
                    session.Close();
                }
                catch (Exception e)
                {
                    log.Info(e);
                }
            }
        }

        private void Client_MessageReceived(object sender, HttpSocketClientSession.MessageEventArgs e)
        {
            MessageReceived?.Invoke(this, e);
        }

        private void Client_IsOnlineChanged(object sender, EventArgs e)
        {
            IsOnlineChanged?.Invoke(this, EventArgs.Empty);
            // Coming online re-arms logging, so the next failure after a reconnect is logged
            // again.
            if (IsOnline)
            {
                hasLoggedException = false;
            }
        }
    }
}
