/*
 * Binds one socket session to a remote root and a ServerDispatcher. The constructor creates the
 * root through the browser session's factory, routes incoming messages to the dispatcher and
 * dispatcher output to the socket, sends the init response and then calls root.Init(). Incoming
 * and outgoing messages can be slowed by the configured latency and bandwidth options. The tab
 * session ends when the socket closes, when Close is called, or when the message queue reports an
 * exception.
 */
namespace RenriNex.Remoting.Server
{
    using System;
    using System.Collections.Generic;
    using log4net;
    using Microsoft.CSharp;
    using Newtonsoft.Json;

    public class TabSession
    {
        public static readonly ThreadSafeCounter Counter = new ThreadSafeCounter();
        private static readonly ILog log = LogManager.GetLogger(typeof(TabSession));
        /// <summary>
        /// Added to each message length in the throttling delay, and also a factor of its divisor.
        /// </summary>
        public const int Overhead = 1024;
        private readonly ServerDispatcher dispatcher;
        private readonly IRemoteRoot root;
        private readonly ISocketServerSession socketSession;
        private readonly IRemoteOptions options;
        private readonly int number;

        public TabSession(BrowserSession browserSession, ISocketServerSession socketSession, MessageQueue messageQueue, Dictionary<string, string> args, int number)
        {
            this.socketSession = socketSession;
            this.number = number;
            this.options = browserSession.Options;
            // Registered before the dispatcher exists, so the handler checks it for null. It
            // detaches from Closed first so that socketSession_Closed does not also run, then
            // closes with code 3005 and the innermost exception text.
            messageQueue.ExceptionThrown += (sender, e) =>
                {
                    // Fehler UI-Thread -> wird da verarbeitet; Tab-Session ist dadurch kaputt
                    ServerRepository.LogException(e.Value);
                    this.socketSession.Closed -= this.socketSession_Closed;
                    this.socketSession.Close(3005, GetInnermostException(e.Value).ToString());
                    if (this.dispatcher != null)
                    {
                        this.dispatcher.Close();
                    }

                    this.Closed.InvokeSafe(this);
                };
            this.root = browserSession.RootFactory.Create(messageQueue, args);
            this.dispatcher = new ServerDispatcher(messageQueue, this.root.Object);
            this.dispatcher.TransmitRequested += (sender, e) => this.Transmit(e.Value);
            socketSession.MessageReceived += this.socketSession_MessageReceived;
            socketSession.Closed += this.socketSession_Closed;

            // Sent before root.Init(), so it is queued ahead of anything Init sends.
            socketSession.Send(RemoteJsonSerializer.Serialize(new InitResponse
            {
                Cookie = browserSession.Id,
                DesktopId = browserSession.State.DesktopId.ToString(),
                Root = Dispatcher.RootDefinition,
            }, Formatting.None));

            this.root.Init();
        }

        public event EventHandler Closed;

        public ServerDispatcher Dispatcher
        {
            get
            {
                return this.dispatcher;
            }
        }

        public IRemoteRoot Root
        {
            get
            {
                return this.root;
            }
        }

        public ISocketServerSession SocketSession
        {
            get
            {
                return this.socketSession;
            }
        }

        public void Close(string message = "Verbindung vom Administrator beendet")
        {
            log.Info(string.Format("Tab session {0} closed by server", this.number));
            // Detaching first keeps socketSession_Closed from running for a close that the server
            // started, so Closed is not raised here.
            this.socketSession.Closed -= this.socketSession_Closed;
            this.socketSession.Close(3000, message);
            this.dispatcher.Close();
        }

        private void socketSession_MessageReceived(object sender, ValueEventArgs<string> e)
        {
            this.Message(e.Value);
        }

        private void socketSession_Closed(object sender, ValueEventArgs<SocketSessionCloseReason> e)
        {
            log.Info(string.Format("Tab session {0} closed by browser", this.number));

            this.dispatcher.Close();
            this.Closed.InvokeSafe(this);
        }

        // Maximalgeschwindigkeit Download im Browser

        private void Transmit(string s)
        {
            if (this.options.BandwidthDownload != 0)
            {
                // Delay in ms = 1000 * (length + 1024) / ((bits per second / 8) * 1024), in
                // integer math. Example: 8192 bit/s and a 3072-character string give 4096000 /
                // 1048576 = 3 ms. The sleep blocks the thread that is transmitting.
                System.Threading.Thread.Sleep(1000 * (s.Length + Overhead) / ((this.options.BandwidthDownload / 8) * Overhead));
            }

            this.socketSession.Send(s);
        }

        // Maximalgeschwindigkeit Upload im Browser
        // Latency
        private void Message(string message)
        {
            // The latency and upload delays sleep on the thread that delivered the message, before
            // the message reaches the dispatcher.
            if (this.options.Latency != 0)
            {
                System.Threading.Thread.Sleep(this.options.Latency);
            }

            if (this.options.BandwidthUpload != 0)
            {
                System.Threading.Thread.Sleep(1000 * (message.Length + Overhead) / ((this.options.BandwidthUpload / 8) * Overhead));
            }

            this.dispatcher.Dispatch(message);
        }

        /// <summary>
        /// Follows InnerException to the deepest one, and returns the argument itself if it has
        /// none.
        /// </summary>
        private static Exception GetInnermostException(Exception exception)
        {
            if (exception.InnerException != null)
            {
                return GetInnermostException(exception.InnerException);
            }

            return exception;
        }
    }
}
