/*
 * Base class for an application that turns an incoming socket session into a tab inside a browser
 * session. CreateTabSession takes credentials from the init arguments, falling back to the
 * configured options. It then reuses a browser session found by cookie, or authenticates and
 * builds a new one through the subclass's Create factory. Each socket session is tracked until it
 * closes, so CloseAll can close them together. Failures close the socket with distinct codes: 3000
 * for maintenance, 3001 with no user name, 3002 when authentication fails, and 3003 when
 * authentication is unavailable.
 */
using System.Collections.Generic;
using log4net;

namespace RenriNex.Remoting.Server {
  public abstract class App : IApp {
    private static readonly ILog log = LogManager.GetLogger(typeof(App));
    private readonly IRemoteOptions options;
    public abstract BrowserSessionCollection Sessions { get; }
    public abstract bool CanAuthenticate();
    public abstract bool Authenticate(string userName, string password, out string authError);
    public abstract IRemoteRootFactory Create(BrowserSessionState browserSessionState, Dictionary<string, string> args);

    /// <summary>
    /// Open socket sessions; each is added on request and removed by its own Closed handler.
    /// </summary>
    private readonly List<ISocketServerSession> sessions = new List<ISocketServerSession>();

    protected App(IRemoteOptions options) {
      this.options = options;
    }

    public void CreateTabSession(ISocketServerSession socketSession, InitCommand initCommand) {
      var userName = options.UserName;
      if (initCommand.Args.ContainsKey("UserName")) {
        userName = initCommand.Args["UserName"];
      }
      var password = options.Password;
      if (initCommand.Args.ContainsKey("Password")) {
        password = initCommand.Args["Password"];
      }
      log.Info(GetType().Name + ": Tab session requested for user " + userName);
      // The session is tracked before any outcome is known, including sessions that are closed
      // further below.
      sessions.Add(socketSession);
      socketSession.Closed += (sender2, e2) => {
        sessions.Remove(socketSession);
      };

      var session = Sessions.FindSession(initCommand.Cookie);
      string authError = null;
      // A browser session found by cookie skips authentication entirely, so the credentials
      // gathered above go unused.
      if (session != null) {
        log.Info(GetType().Name + ": Browser session found for user " + session.State.UserName);
        session.CreateTabSession(socketSession, initCommand.Args);
      }
      else {
        if (userName != null) {
          if (CanAuthenticate()) {
            if (Authenticate(userName, password, out authError)) {
              var state = new BrowserSessionState(userName, password, initCommand, socketSession.IPAddress);
              var rootFactory = Create(state, initCommand.Args);
              if (rootFactory != null) {
                // The number comes from a counter shared by all browser sessions and is used only
                // in log output.
                var number = BrowserSession.Counter.Next();
                log.Info(
                  string.Format("{0}: Creating browser session {1} for user {2}", GetType().Name, number, userName));
                session = new BrowserSession(rootFactory, state, options, number);
                Sessions.AddSession(session);
                session.CreateTabSession(socketSession, initCommand.Args);
              }
              else {
                log.Info(GetType().Name + ": Maintenance for user " + userName);
                // A null factory is treated as maintenance mode, and the client gets close code
                // 3000 with a fixed message.
                socketSession.Close(3000, "Die Anwendung befindet sich im Moment im Wartungsmodus.");
              }
            }
            else {
              log.Info(GetType().Name + ": Authenticate error for user " + userName + ": " + authError);
              socketSession.Close(3002, authError);
            }
          }
          else {
            log.Info(GetType().Name + ": Cannot authenticate in for user " + userName);
            socketSession.Close(3003, "");
          }
        }
        else {
          log.Info(GetType().Name + ": Cannot create tab session for empty user name");
          socketSession.Close(3001, "");
        }
      }
    }

    public void CloseAll(int closeCode, string message) {
      foreach (var session in sessions) {
        session.Close(closeCode, message);
      }
    }
  }
}
