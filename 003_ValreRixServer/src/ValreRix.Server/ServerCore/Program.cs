/*
 * Process entry point that prepares the environment and then runs a single SchuleHost until it
 * stops. It sets the working directory, configures log4net from a debug or release file and fills
 * global log properties. It then loads the configuration and refuses to start when the named mutex
 * already exists. Next it sets the native DLL folder, an optional proxy and the grid and rich-text
 * abstraction layers, and blocks in host.Run. Failures inside the try block, and unhandled
 * exceptions when no debugger is attached, go through Exit, which logs them, notifies clients and
 * chooses the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using log4net;
using log4net.Config;
using log4net.Core;
using Plossum.CommandLine;
using ValreRix.Configurator;
using System.Reflection;
using System.Runtime.InteropServices;
using RenriNex.Ambassador.Platform;
using System.Threading;
using RenriNex.Ambassador.Remoting;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;
using ValreRix.Desktop;
using SchuleConfig = ValreRix.Configurator.Config;

namespace ValreRix.ServerCore {
    public class Program {
        static readonly ILog log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Static so that Exit, which can also run from the unhandled-exception handler, can reach
        /// it. It stays null until the configuration has loaded and the instance check has passed.
        /// </summary>
        static SchuleHost host;

        /// <summary>
        /// Native Windows call that adds a directory to the DLL search path, used below for the
        /// platform-specific subfolder.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);

        public static void Main(string[] args) {
            // Sets the current directory to the application folder, because SchuleHost later uses
            // the current directory as the web content root.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            RenriNex.Interop.Gender.GenderHelper.NamesFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "names.txt");

            // configure logger log4net
            var log4NetConfigFile = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Debugger.IsAttached ? "log4net.debug.config" : "log4net.release.config"));
            // ConfigureAndWatch also reloads the logging configuration whenever that file changes.
            XmlConfigurator.ConfigureAndWatch(log4NetConfigFile);
            var configurationMessages = LogManager.GetRepository().ConfigurationMessages;

            // With a debugger attached, any log4net configuration message stops start-up. This
            // throw sits outside the try below, so it does not go through Exit.
            if (Debugger.IsAttached && configurationMessages.Count > 0) {
                throw new Exception("Invalid log4net config");
            }

            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);

            GlobalContext.Properties["ProductName"] = fileVersion.ProductName;
            GlobalContext.Properties["ProductVersion"] = fileVersion.ProductVersion;
            GlobalContext.Properties["ClrVersion"] = Environment.Version;
            GlobalContext.Properties["OSVersion"] = Environment.OSVersion;

            log.Info("Entering application");
            log.Info("Working Directory: " + Environment.CurrentDirectory);

            // When no debugger is attached, every unhandled exception ends the process through
            // Exit. The branches wrap a thrown Exception, the text of any other thrown object, or
            // a fixed message into an AppDomainException.
            if (!Debugger.IsAttached) {
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => {
                    if (e.ExceptionObject is Exception ex) {
                        Exit(new AppDomainException(ex));
                    } else if (e.ExceptionObject != null) {
                        Exit(new AppDomainException(e.ExceptionObject.ToString()));
                    } else {
                        Exit(new AppDomainException("UnhandledException"));
                    }
                };
            }

            try {
                // A null configuration only logs a warning below, and Main then returns normally.
                var config = SchuleConfig.Load();

                if (config != null) {
                    // configure optional bug report info
                    GlobalContext.Properties["BugReportLizenznehmer"] = config.BugReportLizenznehmer;
                    GlobalContext.Properties["BugReportAnsprechpartner"] = config.BugReportAnsprechpartner;
                    GlobalContext.Properties["BugReportEmail"] = config.BugReportEmail;
                    GlobalContext.Properties["BugReportTelefon"] = config.BugReportTelefon;

                    // mutexCreated is false when a mutex with this name already exists, which
                    // leads to the exception in the else branch.
                    var mutex = new Mutex(true, @"Local\ValreRixOnline", out var mutexCreated);

                    if (mutexCreated) {
                        // free mutex immediately, it is only used to detect our own instances 
                        mutex.ReleaseMutex();

                        // Picks the subfolder that matches the process bitness; for example, a
                        // 64-bit process uses BaseDirectory\x64.
                        var platformPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.Is64BitProcess
                            ? "x64"
                            : "x86");

                        try { SetDllDirectory(platformPath); } catch (TypeLoadException) { } // kein kernel32 (Mono unter Linux)

                        // A proxy is installed only when a server name is configured, and
                        // credentials are added only when a user name is set, with the password
                        // decrypted from its stored form.
                        if (!string.IsNullOrWhiteSpace(config.SystemProxyServer)) {
                            var proxy = new WebProxy(config.SystemProxyServer, config.SystemProxyHttpPort);

                            if (!string.IsNullOrWhiteSpace(config.SystemProxyUserName)) {
                                proxy.Credentials = new NetworkCredential(config.SystemProxyUserName, StringCipher.Decrypt(config.SystemProxyPasswordEncrypted));
                            }

                            // Becomes the default proxy for WebRequest-based calls in the whole
                            // process.
                            WebRequest.DefaultWebProxy = proxy;
                        }

                        // These static instances are assigned before the host is constructed and
                        // run.
                        GridAbstractionLayer.Instance = new DxGridAbstractionLayer();
                        RichEditorAbstractionLayer.Instance = new DxRichEditorAbstractionLayer();
                        RichTextConverterAbstractionLayer.Instance = new DxRichTextConverterAbstractionLayer();

                        host = new SchuleHost(config);
                        // Blocks until the web host stops, and only then is the close logged.
                        host.Run();

                        log.Info("Application closed");
                    } else {
                        var msg = "ValreRix.Server wird bereits ausgeführt. Sie müssen den Server über die Admin-Oberfläche beenden, bevor Sie den Dienst neu starten können.";

                        // Caught by the handler below, so this case reaches Exit and the
                        // configurator like any other start-up failure.
                        throw new Exception(msg);
                    }
                } else {
                    log.Warn("config.xml existiert nicht. Bitte führen Sie ValreRix 365 Konfiguration aus.");
                }
            } catch (Exception ex) {
                Exit(ex);
            }
        }

        /// <summary>
        /// Logs the exception as fatal and closes all client connections with code 3005 and the
        /// message, if a host exists. If the host had reached the running state, the process exits
        /// with 0. Otherwise the exception is also sent to the configurator and the code is 1.
        /// </summary>
        static void Exit(Exception ex) {
            log.Fatal(ex.Message, ex);

            if (host != null) {
                host.SendClose(ex);
            }

            // IsRunning only turns true once the web host reports it has started, so a failure
            // during start-up takes the else branch.
            if (host?.IsRunning ?? false) {
                Environment.Exit(0);
            } else {
                ConfiguratorPipe.SendException(ex);
                Environment.Exit(1);
            }
        }
    }
}
