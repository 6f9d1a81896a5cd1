using RenriNex.Ambassador.Platform;
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace ValreRix.Desktop
{
    public class Program
    {
        static AssemblyResolver assemblyResolver = new AssemblyResolver();
        private static InstallMySelf installMySelf;
        private static TrayForm tray;
        private static IEnumerable<DesktopModule> modules;
        private static DesktopClient client;

        public static string ProductName => System.Windows.Forms.Application.ProductName;

        [STAThread]
        static void Main()
        {
            installMySelf = new InstallMySelf();
            ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            LogHelper.Initialize();
            log.Info("Aquiring mutex");
            using (var mutex = new Mutex(false, "Local\\" + ProductName, out var acquired))
            {
                if (mutex.WaitOne(TimeSpan.FromSeconds(10)))
                {
                    try
                    {
                        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                        log.Info($"{ProductName} started");
                        var firstInstall = installMySelf.FirstInstall();
                        if (!firstInstall)
                        {
                            log.Info($"{ProductName} running from %LOCALAPPDATA%");
                            installMySelf.RegisterAutostart();
                            log.Info("Autostart registered");
                            var app = new App();
                            app.Startup += (sender, e) =>
                            {
                                log.Info("App startup");
                                tray = new TrayForm();
                                tray.CloseEvent += (sender2, eargs) =>
                                {
                                    if (client != null)
                                    {
                                        if (client.TryShutdownModules())
                                        {
                                            app.Shutdown();
                                        }
                                    }

                                    else
                                    {
                                        app.Shutdown();
                                    }
                                };
                                tray.NotifyIcon = new Icon(System.Windows.Application.GetResourceStream(new Uri("images/ValreRix.Desktop-red.ico", UriKind.Relative)).Stream);
                                log.Info("Tray initialized");
                                installMySelf.ConfigurationChanged += (sender2, e2) =>
                                {
                                    app.Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                        log.Info($"Configuration changed: {e2.Configuration.Encode()}");
                                        CreateClient(installMySelf.WriteConfiguration(e2.Configuration));
                                    }));
                                };
                                installMySelf.StartCommandPipe();
                                log.Info("Command pipe started");
                                modules = new DesktopModule[] {
                                        new DesktopModule(DesktopModuleDescription.FormularEditor.ModuleName, app.Dispatcher),
                                        new DesktopModule(DesktopModuleDescription.PdfPrinter.ModuleName, app.Dispatcher),
                                    };

                                var configuration = installMySelf.ReadConfiguration();
                                if (configuration != null)
                                {
                                    log.Info($"Reading configuration: {configuration.Encode()}");
                                    CreateClient(configuration);
                                }
                                else
                                {
                                    log.Info("No configuration found");
                                    CheckClipboard();
                                }

                                UpdateTray();
                            };
                            app.Exit += (sender, e) =>
                            {
                                if (client != null)
                                {
                                    client.Receiver.Stop();
                                }

                                tray.Dispose();
                            };
                            app.Run();
                        }

                        log.Info($"{ProductName} exit");
                    }
                    catch (Exception e)
                    {
                        LogHelper.Exit(e);
                        log.Info($"{ProductName} exit");
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
                else
                {
                    installMySelf.SendConfiguration();
                }
            }
        }

        private static void CheckClipboard()
        {
            var configuration = DesktopConfiguration.Decode(System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.UnicodeText));
            if (configuration != null)
            {
                tray.ShowNotification("Neue Konfiguration gesetzt.", null, 3000, ToolTipIcon.Info);
                System.Windows.Clipboard.Clear();
                CreateClient(installMySelf.WriteConfiguration(configuration));
                UpdateTray();
            }
            else
            {
                TaskHelper.Delay(TimeSpan.FromSeconds(2)).ContinueWith(_ => CheckClipboard(), TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private static void UpdateTray()
        {
            string message = string.Empty;
            string iconKey = string.Empty;

            if (client == null)
            {
                message = "Nicht konfiguriert";
                iconKey = "images/ValreRix.Desktop-red.ico";
                tray.ShowNotification(message, null, 3000, ToolTipIcon.Info);
            }
            else if (client?.Receiver.IsOnline != true)
            {
                message = $"Nicht verbunden ({client.BaseUri})";
                iconKey = "images/ValreRix.Desktop-yellow.ico";
            }
            else
            if (client?.Receiver.IsOnline == true)
            {
                message = $"Verbunden mit { client.BaseUri}";
                iconKey = "images/ValreRix.Desktop-green.ico";
            }

            var tooltip = $"ValreRix Desktop Integration:\n{message}";
            tray.NotifyIcon = new Icon(System.Windows.Application.GetResourceStream(new Uri(iconKey, UriKind.Relative)).Stream);
            if (tray.NotifyToolTip != tooltip)
            {
                tray.NotifyToolTip = tooltip;
            }
        }

        private static void CreateClient(DesktopConfiguration configuration)
        {
            if (client != null)
            {
                client.Receiver.IsOnlineChanged -= Receiver_IsOnlineChanged;
                client.Dispose();
            }

            client = new DesktopClient(configuration, modules);
            client.Receiver.IsOnlineChanged += Receiver_IsOnlineChanged;
            client.Start();
        }

        private static void Receiver_IsOnlineChanged(object sender, EventArgs e)
        {
            UpdateTray();
        }
    }
}
