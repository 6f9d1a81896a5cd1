/*
 * Keeps a lock-guarded registry of browser sessions keyed by session Id and reports changes
 * through three events. AddSession subscribes to each session's Closed and TabCountChanged events.
 * A session that closes removes itself, and a tab count change re-raises the active-session
 * events. A session counts as active while its TabCount is above zero. BrowserSessionState holds
 * per-session login and connection data built from an InitCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace RenriNex.Remoting.Server
{
    public class BrowserSessionCollection
    {
        // Sessions wurden eröffnet oder geschlossen
        public event EventHandler SessionCountChanged;

        // Sessions wurden eröffnet oder geschlossen
        // Tab Count einer Session wurde geändert
        public event EventHandler ActiveSessionCountChanged;

        /// <summary>
        /// Raised in every case that raises ActiveSessionCountChanged, right after it.
        /// </summary>
        public event EventHandler ActiveSessionStatesChanged;

        /// <summary>
        /// Also the lock object for every access; the events below are raised inside the lock, and
        /// since Monitor locks are reentrant a handler on the same thread can still read these
        /// properties.
        /// </summary>
        private readonly Dictionary<string, BrowserSession> sessions = new Dictionary<string, BrowserSession>();

        public int SessionCount
        {
            get
            {
                lock (sessions)
                {
                    return sessions.Count;
                }
            }
        }

        public int ActiveSessionCount
        {
            get
            {
                lock (sessions)
                {
                    // Counted on each call, not stored; with sessions of 0, 2 and 1 tabs this
                    // gives 2.
                    return sessions.Values.Count(session => session.TabCount > 0);
                }
            }
        }

        public IEnumerable<string> SessionUserNames
        {
            get
            {
                lock (sessions)
                {
                    // ToArray copies inside the lock, so callers enumerate a snapshot that later
                    // adds or removes cannot change.
                    return sessions.Values.Select(session => session.State.UserName).ToArray();
                }
            }
        }

        public IEnumerable<string> ActiveSessionUserNames
        {
            get
            {
                lock (sessions)
                {
                    return sessions.Values.Where(session => session.TabCount > 0).Select(session => session.State.UserName).ToArray();
                }
            }
        }

        public IEnumerable<BrowserSessionState> ActiveSessionStates
        {
            get
            {
                lock (sessions)
                {
                    return sessions.Values.Where(session => session.TabCount > 0).Select(session => session.State).ToArray();
                }
            }
        }

        public BrowserSession FindSession(string id)
        {
            // Dictionary lookups throw on a null key, so null is answered here; an unknown id also
            // yields null.
            if (id == null)
            {
                return null;
            }
            lock (sessions)
            {
                return sessions.ContainsKey(id) ? sessions[id] : null;
            }
        }

        public void AddSession(BrowserSession session)
        {
            lock (sessions)
            {
                session.Closed += session_Shutdown;
                session.TabCountChanged += session_TabCountChanged;
                // An Id already present makes Add throw ArgumentException before any event is
                // raised.
                sessions.Add(session.Id, session);

                this.SessionCountChanged.InvokeSafe(this);
                this.ActiveSessionCountChanged?.Invoke(this, EventArgs.Empty);
                this.ActiveSessionStatesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void CloseAllSessions()
        {
            lock (sessions)
            {
                foreach (var session in sessions.Values.ToArray()) // ToArray() ist wichtig, da Elemente innerhalb des Loops aus der Liste gelöscht werden
                {
                    session.Close();
                    session.Closed -= session_Shutdown;
                    session.TabCountChanged -= session_TabCountChanged;
                    sessions.Remove(session.Id);
                }
                // The events fire once after the loop, also when there were no sessions.
                this.SessionCountChanged.InvokeSafe(this);
                this.ActiveSessionCountChanged?.Invoke(this, EventArgs.Empty);
                this.ActiveSessionStatesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs when a session raises Closed; Remove does nothing if the Id is already gone, but
        /// the three events are still raised.
        /// </summary>
        private void session_Shutdown(object sender, EventArgs e)
        {
            lock (sessions)
            {
                var session = (BrowserSession)sender;
                session.Closed -= session_Shutdown;
                sessions.Remove(session.Id);

                this.SessionCountChanged.InvokeSafe(this);
                this.ActiveSessionCountChanged?.Invoke(this, EventArgs.Empty);
                this.ActiveSessionStatesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The total count is unchanged, so only the active-session events are raised, and the lock
        /// is not taken.
        /// </summary>
        private void session_TabCountChanged(object sender, EventArgs e)
        {
            ActiveSessionCountChanged?.Invoke(this, EventArgs.Empty);
            ActiveSessionStatesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BrowserSessionState
    {
        public BrowserSessionState(string userName, string password, InitCommand initCommand, IPAddress remoteIPAddress)
        {
            this.UserName = userName;
            this.Password = password;
            this.Protocol = initCommand.Protocol;
            this.Hostname = initCommand.Hostname;
            this.Port = initCommand.Port;
            this.RemoteIPAddress = remoteIPAddress;
            // A null, empty or literal undefined DesktopId gets a fresh Guid; any other value must
            // be in a Guid format or the Guid constructor throws FormatException.
            if (string.IsNullOrEmpty(initCommand.DesktopId) || initCommand.DesktopId == "undefined")
            {
                this.DesktopId = Guid.NewGuid();
            }
            else
            {
                this.DesktopId = new Guid(initCommand.DesktopId);
            }
            this.UserAgent = initCommand.UserAgent;
        }

        public string UserName { get; }
        public string Password { get; }
        public string Protocol { get; }
        public string Hostname { get; }
        public string Port { get; }
        public IPAddress RemoteIPAddress { get; }
        public Guid DesktopId { get; }
        /// <summary>
        /// The only settable property; all others are fixed at construction.
        /// </summary>
        public string UserAgent { get; set; }
    }
}
