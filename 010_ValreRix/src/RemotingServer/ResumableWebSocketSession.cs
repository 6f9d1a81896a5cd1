using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RenriNex.Remoting.Server
{
    public class ResumableEnvelope
    {
        public static ResumableEnvelope FromString(string s)
        {
            var index = s.IndexOf('|');
            if (index < 0)
            {
                throw new FormatException("Fehlendes |");
            }
            var strs = s.Substring(0, index).Split(";".ToCharArray());
            if (strs.Length != 3)
            {
                throw new FormatException("Falsche Anzahl Felder im Header");
            }
            try 
            {
                return new ResumableEnvelope
                {
                    Id = strs[0],
                    SeqNumber = int.Parse(strs[1]),
                    Ack = bool.Parse(strs[2]),
                    Payload = s.Substring(index + 1)
                };
            }
            catch (OverflowException e) 
            {
                throw new FormatException("Wert liegt nicht im gültigen Bereich", e);
            }
        }
            
        public string Id { get; set; }

        public int SeqNumber { get; set; }

        public bool Ack { get; set; }

        public string Payload { get; set; }

        public override string ToString()
        {
            return string.Format("{0};{1};{2}|{3}", Id, SeqNumber, Ack, Payload);
        }
    }

#if false // Kopie: gebaut wird die vollständigere in Reconnect/ResumableWebSocketSession.cs
    public class ResumableQueueItem
    {
        private readonly string envelope;
        private readonly DateTime timeStamp;

        public ResumableQueueItem(string envelope)
        {
            this.envelope = envelope;
            this.timeStamp = DateTime.Now;
        }

        public DateTime TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
        }

        public string Envelope
        {
            get
            {
                return this.envelope;
            }
        }
    }
#endif

    public class ResumableWebSocketServer: ISocketServer
    {
        private readonly ISocketServer server;
        private readonly Thread thread;
        private bool started;
        private readonly List<ResumableWebSocketSession> sessions = new List<ResumableWebSocketSession>();

        public ResumableWebSocketServer(ISocketServer server)
        {
            this.server = server;
            server.SessionCreated += server_SessionCreated;
            thread = new Thread(() =>
            {
                while (true)
                {
                    if (started)
                    {
                        ResumableWebSocketSession[] tempSessions;
                        lock (sessions)
                        {
                            tempSessions = sessions.ToArray();
                        }
                        foreach (var psession in tempSessions)
                        {
                            psession.CheckOnline();
                        }
                    }
                    Thread.Sleep(1000);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void server_SessionCreated(object sender, SocketSessionCreatedEventArgs e)
        {
            ResumableEnvelope env;
            try
            {
                env = ResumableEnvelope.FromString(e.InitMessage);
                if (env.Id == "deactivate")
                {
                    this.SessionCreated.InvokeSafe(this, new SocketSessionCreatedEventArgs(e.Session, env.Payload));
                    return;
                }
                ResumableWebSocketSession existingSession;
                lock (sessions)
                {
                    existingSession = sessions.FirstOrDefault(s => s.Id == env.Id);
                }
                if (existingSession != null)
                {
                    e.Session.Send(new ResumableEnvelope { Id = env.Id, Ack = true }.ToString());
                    existingSession.Session = e.Session;
                }
                else if (string.IsNullOrEmpty(env.Id))
                {	// Neue Session
                    var session = new ResumableWebSocketSession
                    {
                        Session = e.Session
                    };
                    lock (sessions)
                    {
                        sessions.Add(session);
                    }
                    session.Closed += (sender2, e2) => {
                        lock (sessions)
                        {
                            sessions.Remove(session);
                        }
                    };
                    e.Session.Send(new ResumableEnvelope { Id = session.Id, Ack = true }.ToString());
                    this.SessionCreated.InvokeSafe(this, new SocketSessionCreatedEventArgs(session, env.Payload));
                }
                else
                {	// Unbekannte Session (z.B. Timeout)
                    e.Session.Close(3900, "");
                }
            }
            catch (FormatException ex)
            {
                e.Session.Close(3902, ex.Message);
            }
        }

        #region ISocketSessionContainer implementation

        public event EventHandler<SocketSessionCreatedEventArgs> SessionCreated;

        #endregion

        #region ISocketServer implementation
        public void Start()
        {
            started = true;
        }

        public void Stop()
        {
            started = false;
        }
        #endregion
    }
}
