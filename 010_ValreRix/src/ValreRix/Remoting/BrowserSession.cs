/*
 * Groups the tab sessions of one logged-in browser and closes itself when idle. Each tab is
 * created on its own MessageQueue thread and added under syncRoot. When the last tab closes, a
 * 15-second timer starts; if no tab has arrived by the time it fires, the timer is disposed and
 * Closed is raised. A logout request from the root factory closes all tabs and also raises Closed.
 * TabCountChanged fires after each add or remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using log4net;

namespace RenriNex.Remoting.Server {
  public class BrowserSession {
    public event EventHandler TabCountChanged;
    public event EventHandler Closed;
    public static readonly ThreadSafeCounter Counter = new ThreadSafeCounter();
    private static readonly ILog log = LogManager.GetLogger(typeof(BrowserSession));
    private readonly int number;
    private readonly object syncRoot = new object();
    private readonly List<TabSession> tabSessions = new List<TabSession>();
    /// <summary>
    /// Idle timeout: 15 * 1000 ms = 15 s after the tab count reaches zero.
    /// </summary>
    private readonly System.Timers.Timer timer = new System.Timers.Timer(15 * 1000);
    public string Id { get; } = Guid.NewGuid().ToString();

    public int TabCount {
      get {
        lock (syncRoot) {
          return tabSessions.Count;
        }
      }
    }

    public IEnumerable<TabSession> Tabs {
      get {
        lock (syncRoot) {
          // Returns a snapshot copy, so callers can iterate while tabs are added or removed.
          return tabSessions.ToArray();
        }
      }
    }

    public BrowserSessionState State { get; }

    public BrowserSession(IRemoteRootFactory rootFactory, BrowserSessionState state, IRemoteOptions options, int number) {
      this.RootFactory = rootFactory;
      this.State = state;
      this.Options = options;
      this.number = number;
      rootFactory.LogoutRequested += (sender, e) => {
        log.Info(string.Format("Logout from browser session {0}", number));
        Close();
        Closed.InvokeSafe(this);
      };
      timer.Elapsed += (sender, e) => {
        lock (syncRoot) {
          timer.Stop();
          // The count is re-checked under the lock because a tab may have been added while the
          // timer was running.
          if (TabCount == 0) {
            log.Info(string.Format("Closing empty browser session {0}", number));
            timer.Dispose();
            Closed.InvokeSafe(this);
          }
        }
      };
    }

    public IRemoteRootFactory RootFactory { get; }
    public IRemoteOptions Options { get; }

    public void CreateTabSession(ISocketServerSession socketSession, Dictionary<string, string> args) {
      var tabNumber = TabSession.Counter.Next();
      log.Info(string.Format("Creating tab session {0} in browser session {1} for user {2}", tabNumber, number, State.UserName));
      var messageQueue = new MessageQueue();
      messageQueue.Run();
      // The tab is built on the queue's own thread, so the log context properties set here apply
      // to that tab's work; the tab is not counted until this delegate runs.
      messageQueue.BeginInvoke(() => {
        log4net.ThreadContext.Properties["UserName"] = State.UserName;
        log4net.ThreadContext.Properties["BrowserSession"] = number;
        log4net.ThreadContext.Properties["TabSession"] = tabNumber;
        log4net.ThreadContext.Properties["TabSessionCreated"] = DateTime.Now;
        var tabSession = new TabSession(this, socketSession, messageQueue, args, tabNumber);
        tabSession.Closed += (sender, e) => {
          lock (syncRoot) {
            tabSessions.Remove(tabSession);
            if (TabCount == 0) {
              // Losing the last tab starts the idle countdown rather than closing the session
              // immediately.
              timer.Start();
            }
            TabCountChanged.InvokeSafe(this);
          }
        };
        lock (syncRoot) {
          tabSessions.Add(tabSession);
          timer.Stop();
          TabCountChanged.InvokeSafe(this);
        }
      });
    }

    public void Close() {
      log.Info(string.Format("Closing browser session {0}", number));
      lock (syncRoot) {
        timer.Stop();
        timer.Dispose();
        // Iterates over a copy because the list is modified inside the loop.
        foreach (var tabSession in tabSessions.ToArray()) {
          tabSession.Close("Verbindung vom Administrator beendet");
          tabSessions.Remove(tabSession);
        }
      }
    }
  }
}
