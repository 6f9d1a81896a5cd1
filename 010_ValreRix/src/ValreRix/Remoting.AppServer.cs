/*
 * Routes each incoming socket session to a registered app by name. On SessionCreated, the init
 * message is parsed as an InitCommand and the session is passed to the app keyed by its AppName. A
 * null name becomes the empty string, which is the same key RegisterApp uses when no name is
 * given.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace RenriNex.Remoting.Server {
  public class AppServer {
    private readonly ISocketServer server;
    private readonly Dictionary<string, IApp> apps = new Dictionary<string, IApp>();

    static AppServer() {
      Discovering.AssembliesProvider.Instance = new Discovering.DotNetAssembliesProvider();
    }

    public AppServer(ISocketServer server) {
      this.server = server;
      server.SessionCreated += (sender, e) => {
        var session = e.Session;
        var initCommand = JsonHelper.DeserializeObject<InitCommand>(e.InitMessage);
        if (initCommand.AppName == null) {
          initCommand.AppName = string.Empty;
        }
        try {
          // An unregistered name throws here; the exception is logged and the session is closed
          // with code 3005.
          apps[initCommand.AppName].CreateTabSession(e.Session, initCommand);
        }
        catch (Exception ex) {
          ServerRepository.LogException(ex);
          session.Close(3005, ex.ToString());
        }
      };
    }

    protected Dictionary<string, IApp> Apps {
      get { return apps; }
    }

    public void RegisterApp(IApp app, string name = null) {
      if (name == null) {
        name = string.Empty;
      }
      apps.Add(name, app);
    }

    public void CloseAll(int closeCode, string message) {
      foreach (var app in apps.Values) {
        app.CloseAll(closeCode, message);
      }
    }
  }
}
