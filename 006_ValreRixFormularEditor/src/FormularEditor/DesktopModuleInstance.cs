using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RenriNex.ValreRix.Basismodul;
using ValreRix.Desktop;
using Newtonsoft.Json;

namespace ValreRix.FormularEditor
{
    /// <summary>
    /// Von DesktopModule in der AppDomain des Moduls erzeugt. Jede Nachricht (FormularClientEditorArgs vom
    /// FormularClientEditorViewModel des Servers) lädt die Formulardaten (api/getformular) und öffnet ein MainWindow;
    /// der Zustand des Fensters geht an api/window/{WindowId}/state, das Schließen an api/window/{WindowId}/close.
    /// </summary>
    public class DesktopModuleInstance : MarshalByRefObject, IDesktopModuleInstance
    {
        private readonly List<MainWindow> windows = new List<MainWindow>();

        public DesktopModuleInstance()
        {
            LogHelper.Initialize();

            // Fenster dieser AppDomain laufen in der Nachrichtenschleife der Desktop-App
            if (Application.Current == null)
            {
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }
        }

        public event EventHandler HasWindowsChanged;
        public event EventHandler AppDomainShutdownRequested;

        public Uri UriBase { get; set; }

        public bool HasWindows => windows.Count > 0;

        public void ProcessMessage(string message)
        {
            var args = JsonConvert.DeserializeObject<FormularClientEditorArgs>(message);
            var stateQueue = new PostQueue(new Uri(UriBase, $"/api/window/{args.WindowId}/state"));
            ServerAppender.UriBase = UriBase;
            ServerAppender.Token = args.Token.ToString();

            PostState(stateQueue, FormularClientEditorWindowPhase.LoadingData);
            WebHelper.Get(UriBase, "getformular", new Dictionary<string, string>().AddObject(args), json =>
            {
                PostState(stateQueue, FormularClientEditorWindowPhase.Opening);
                var window = new MainWindow(UriBase, args, JsonConvert.DeserializeObject<FormularEditorData>(json), stateQueue);
                window.Ready += (sender, e) => PostState(stateQueue, FormularClientEditorWindowPhase.Opened);
                window.Closed += (sender, e) =>
                {
                    windows.Remove(window);
                    Http.DefaultClient.PostStringAsync(new Uri(UriBase, $"/api/window/{args.WindowId}/close"));
                    stateQueue.Dispose();
                    HasWindowsChanged?.Invoke(this, EventArgs.Empty);
                    if (!HasWindows)
                    {
                        AppDomainShutdownRequested?.Invoke(this, EventArgs.Empty);
                    }
                };
                windows.Add(window);
                HasWindowsChanged?.Invoke(this, EventArgs.Empty);
                window.Show();
            }, ex => PostState(stateQueue, FormularClientEditorWindowPhase.LoadingData, ex.Message));
        }

        public bool TryShutdown(bool force = false)
        {
            foreach (var window in windows.ToArray())
            {
                window.ForceClose = force;
                window.Close();
            }

            return !HasWindows;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private static void PostState(PostQueue stateQueue, FormularClientEditorWindowPhase phase, string error = null)
        {
            stateQueue.PostAsync(JsonConvert.SerializeObject(new FormularClientEditorWindowState { Phase = phase, Error = error }));
        }
    }
}
