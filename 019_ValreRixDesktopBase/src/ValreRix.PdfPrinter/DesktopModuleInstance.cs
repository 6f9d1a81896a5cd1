using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using RenriNex.Ambassador.Platform;
using RenriNex.ValreRix.Basismodul;
using RenriNex.WebHelper;
using ValreRix.Desktop;

namespace ValreRix.PdfPrinter
{
    /// <summary>
    /// Von DesktopModule in der AppDomain des Moduls erzeugt. Jede Nachricht (PdfPrinterArgs von PrintPreviewCoreViewModel
    /// oder PdfViewerViewModel des Servers) lädt das PDF (PdfUrl) und gibt es dem Drucker des PCs; der Zustand geht an
    /// desktop/instance/{InstanceId}/state, das Ende (gedruckt) an desktop/instance/{InstanceId}/close.
    /// </summary>
    public class DesktopModuleInstance : MarshalByRefObject, IDesktopModuleInstance
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private int jobs;

        public DesktopModuleInstance()
        {
            LogHelper.Initialize();
        }

        public event EventHandler HasWindowsChanged;
        public event EventHandler AppDomainShutdownRequested;

        public Uri UriBase { get; set; }

        // ein Druckauftrag, der noch läuft, hält das Modul geladen
        public bool HasWindows => jobs > 0;

        public void ProcessMessage(string message)
        {
            var args = JsonConvert.DeserializeObject<PdfPrinterArgs>(message);
            var stateQueue = new PostQueue(new Uri(UriBase, $"/desktop/instance/{args.InstanceId}/state"));
            var file = Path.Combine(Path.GetTempPath(), args.InstanceId + ".pdf");
            ServerAppender.UriBase = UriBase;
            ServerAppender.Token = args.Token.ToString();

            Interlocked.Increment(ref jobs);
            HasWindowsChanged?.Invoke(this, EventArgs.Empty);
            PostState(stateQueue, DesktopInstancePhase.DownloadData, 0);
            WebRequestFactory.CreateWebClient().DownloadFileTaskAsync(new Uri(UriBase, args.PdfUrl), file, progress => PostState(stateQueue, DesktopInstancePhase.DownloadData, progress))
                .ContinueWith(download =>
                {
                    try
                    {
                        if (download.IsFaulted)
                        {
                            throw download.Exception.GetBaseException();
                        }

                        PostState(stateQueue, DesktopInstancePhase.Opening);
                        // der Drucker ist ein Gerät: die Datei geht an den Druck des Systems
                        using (Process.Start(new ProcessStartInfo(file) { Verb = "print", UseShellExecute = true, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden }))
                        {
                        }

                        stateQueue.Dispose();
                        Http.DefaultClient.PostStringAsync(new Uri(UriBase, $"/desktop/instance/{args.InstanceId}/close"), "true");
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message, ex);
                        PostState(stateQueue, DesktopInstancePhase.Opening, error: ex.Message);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref jobs);
                        HasWindowsChanged?.Invoke(this, EventArgs.Empty);
                        if (!HasWindows)
                        {
                            AppDomainShutdownRequested?.Invoke(this, EventArgs.Empty);
                        }
                    }
                });
        }

        public bool TryShutdown(bool force = false)
        {
            return force || !HasWindows;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private static void PostState(PostQueue stateQueue, DesktopInstancePhase phase, int? progress = null, string error = null)
        {
            stateQueue.PostAsync(JsonConvert.SerializeObject(new DesktopInstanceState { Phase = phase, DownloadProgressPercentage = progress, Error = error }));
        }
    }
}
