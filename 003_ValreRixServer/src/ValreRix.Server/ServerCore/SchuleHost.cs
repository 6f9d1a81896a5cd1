/*
 * Builds and runs the Kestrel web host and coordinates shutdown. The constructor parses
 * command-line options and creates two RequestSocketServer instances, one behind the AppServer for
 * remoting and one for desktop sessions. It registers the user, auswertung and admin apps and
 * wires up MVC, compression and static files. It then starts a console reader, a named-pipe
 * listener and two one-shot timers. Shutdown can be requested from the console, the pipe, the
 * timer or the server state, and otherwise comes from the web host stopping. A kill timer ends the
 * process five minutes after Shutdown starts.
 */
using ValreRix.Configurator;
using ValreRix.ServerCore.Controllers;
using log4net;
using RenriNex.Ambassador.Remoting;
using RenriNex.Ambassador.Platform;
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Plossum.CommandLine;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Net;
using System.Threading;
using SchuleConfig = ValreRix.Configurator.Config;

namespace ValreRix.ServerCore {
    public class SchuleHost {
        static readonly ILog log = LogManager.GetLogger(typeof(SchuleHost));

        readonly SchuleConfig config;
        readonly SchuleServerState serverState;
        readonly AppServer schuleServer;
        readonly IWebHost webHost;

        /// <summary>
        /// One-shot timers kept in fields so they stay referenced while pending.
        /// </summary>
        Timer timerShutdown;
        Timer timerAutobackup;
        Timer timerKill;
        /// <summary>
        /// Shared by the ShutdownRequested handler and the ApplicationStopped callback so that
        /// neither path triggers the other again. Shutdown raises ShutdownRequested, which stops
        /// the web host. A stop that did not start that way runs Shutdown, and the flag then keeps
        /// the handler from stopping the host twice.
        /// </summary>
        bool isShuttingDown;

        /// <summary>
        /// Raised at the end of Shutdown, and the handler attached in Configure stops the web host.
        /// </summary>
        event EventHandler ShutdownRequested;
        /// <summary>
        /// Set to true in the ApplicationStarted callback, and read by Program.Exit and
        /// LifecycleProvider.
        /// </summary>
        public bool IsRunning { get; internal set; } = false;

        public SchuleHost(SchuleConfig config) {
            this.config = config;
            
            var options = new ServerCommandLineOptions();
            var parser = new CommandLineParser(options);

            parser.Parse(Environment.CommandLine, parseEmptyLine: false);

            // log4net renders the property object through ToString at each logging event, so the
            // output reflects STARTING or RUNNING at that moment.
            GlobalContext.Properties["Lifecycle"] = new LifecycleProvider(this);

            var remotingSocketServer = new RequestSocketServer();
            var downloadService = DownloadService.Instance;
            var desktopSocketServer = new RequestSocketServer();

            // Only the remoting socket server goes into the AppServer, while the desktop server is
            // reached through DesktopService and DesktopSocketController.
            schuleServer = new AppServer(new CloseCodeWebSocketServer(remotingSocketServer));
            serverState = new SchuleServerState(options, config);

            webHost = new WebHostBuilder()
                .UseKestrel(o => {
                    // Kestrel drops connections whose request or response body moves slower than
                    // 80 bytes per second once the 20-second grace period has passed.
                    o.Limits.MinRequestBodyDataRate = new MinDataRate(80, TimeSpan.FromSeconds(20));
                    o.Limits.MinResponseDataRate = new MinDataRate(80, TimeSpan.FromSeconds(20));

                    // HTTP and HTTPS endpoints are each optional and listen on all interfaces, and
                    // HTTPS uses the certificate from the configuration.
                    if (config.ServerHttpServer) {
                        o.Listen(IPAddress.Any, config.ServerListenHttpPort);
                    }

                    if (config.ServerHttpsServer) {
                        o.Listen(IPAddress.Any, config.ServerListenHttpsPort, listenOptions => {
                            listenOptions.UseHttps(config.GetCertificate());
                        });
                    }
                })
                .UseContentRoot(Directory.GetCurrentDirectory())
                .ConfigureServices((context, services) => {
                    // Created inside ConfigureServices because DesktopService needs the web root
                    // path, which comes from the hosting environment.
                    var desktopService = new DesktopService(desktopSocketServer, context.HostingEnvironment.WebRootPath);
                    var formularService = new FormularService(serverState.ConfigurationService, options);

                    // UserApp is registered without a name and the others under auswertung and
                    // admin, and AdminApp receives no FormularService.
                    schuleServer.RegisterApp(new UserApp(serverState, options, Environment.CommandLine, downloadService, desktopService, formularService));
                    schuleServer.RegisterApp(new AuswertungApp(serverState, options, Environment.CommandLine, downloadService, desktopService, formularService), "auswertung");
                    schuleServer.RegisterApp(new AdminApp(serverState, options, Environment.CommandLine, downloadService, desktopService), "admin");

                    services.AddSingleton<IConfigurationService>(serverState.ConfigurationService);
                    // DesktopSocketController passes its own type and gets the desktop socket
                    // server, while any other type gets the remoting server.
                    services.AddSingleton<Func<Type, RequestSocketServer>>(type => type == typeof(Controllers.DesktopSocketController) ? desktopSocketServer : remotingSocketServer);
                    services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
                    services.AddSingleton(desktopService);
                    services.AddSingleton(formularService);
                    // Form request bodies are buffered and form keys may be of any length.
                    services.Configure<FormOptions>(o => {
                        o.BufferBody = true;
                        o.KeyLengthLimit = int.MaxValue;
                    });
                    services.AddMvc(o => {
                        // Every MVC action runs with PlainTextExceptionFilterAttribute.
                        o.Filters.Add<PlainTextExceptionFilterAttribute>();
                    });

                    services.AddResponseCompression();
                    services.Configure<GzipCompressionProviderOptions>(o => o.Level = CompressionLevel.Optimal);
                })
                .Configure(app => {
                    var env = app.ApplicationServices.GetService<IHostingEnvironment>();
                    var lifetime = app.ApplicationServices.GetService<IApplicationLifetime>();

                    // Attached inside Configure because it needs the lifetime service resolved
                    // here.
                    ShutdownRequested += (sender, e) => {
                        if (!isShuttingDown) {
                            isShuttingDown = true;
                            lifetime.StopApplication();
                        }
                    };
                    // Runs once the server has started. Autobackup failures are logged and do not
                    // stop the server.
                    lifetime.ApplicationStarted.Register(() => {
                        log.Info("Server running");

                        // From here on, Program.Exit exits with code 0 and the Lifecycle property
                        // reads RUNNING.
                        IsRunning = true;
                        ConfiguratorPipe.SendRunning();

                        // get local IP address
                        var hostName = Dns.GetHostName();

                        Console.WriteLine("My HostName:   " + hostName);

                        var ipList = Dns.GetHostEntry(hostName).AddressList;

                        foreach (var ip in ipList) {
                            Console.WriteLine("My IP Address: " + ip);
                        }

                        // check and create autobackup if expired
                        try {
                            log.Info("Erzeuge Autobackup...");
                            serverState.ConfigurationService.BackupService.Autobackup();
                            log.Info("Autobackup abgeschlossen");
                        } catch (Exception ex) {
                            log.Error(ex.Message, ex);
                        }
                    });
                    // A stop that did not come through Shutdown still runs it, so that the server
                    // state and client connections are closed.
                    lifetime.ApplicationStopped.Register(() => {
                        if (!isShuttingDown) {
                            isShuttingDown = true;
                            Shutdown();
                        }

                        log.Info("Server stopped");
                    });

                    // Middleware order matters: compression comes first so later output is
                    // compressed, then error handling. Default files come before static files so a
                    // folder request maps to its default document, and MVC comes last.
                    app.UseResponseCompression();

                    if (env.IsDevelopment()) {
                        app.UseDeveloperExceptionPage();
                        app.UseBrowserLink();
                    } else {
                        app.UseExceptionHandler("/Error");
                    }

                    app.UseDefaultFiles();

                    var fileExtensionContentTypeProvider = new FileExtensionContentTypeProvider();

                    // Serves .exe and .dll files as generic binary downloads.
                    fileExtensionContentTypeProvider.Mappings[".exe"] = "application/octet-stream";
                    fileExtensionContentTypeProvider.Mappings[".dll"] = "application/octet-stream";

                    // max-age=0 makes clients revalidate static files on each use.
                    app.UseStaticFiles(new StaticFileOptions {
                        ContentTypeProvider = fileExtensionContentTypeProvider,
                        OnPrepareResponse = (ctx) => ctx.Context.Response.Headers["Cache-Control"] = "public,max-age=0"
                    });

                    app.UseMvc(routes => {
                        // Convention route with controller, an action that defaults to Index and
                        // an optional id. The controllers' attribute routes define their own
                        // paths.
                        routes.MapRoute(name: "default", template: "{controller}/{action=Index}/{id?}");
                    });
                })
                .Build();

            // A shutdown started by user interaction through the server state takes the same
            // Shutdown path.
            serverState.ShutdownExecuted += (sender, e) => {
                log.Info("Shutdown by user interaction");
                Shutdown();
            };
            ServerRepository.ExceptionThrown += (sender, e) => {
                log.Error(e.Value.Message, e.Value);
            };

            StartConsole();
            StartNamedPipe();
            StartTimerShutdown();
            StartTimerAutoBackup();
        }

        public void Run() {
            // Blocks until the web host has stopped.
            webHost.Run();
        }

        /// <summary>
        /// Closes every client connection with code 3005 and the exception message, and is called
        /// by Program.Exit.
        /// </summary>
        public void SendClose(Exception ex) => schuleServer.CloseAll(3005, ex.Message);

        /// <summary>
        /// Arms the kill timer first, so a step below that hangs cannot keep the process alive. It
        /// then shuts down the server state, closes all clients with code 3000, and finally stops
        /// the web host through ShutdownRequested.
        /// </summary>
        void Shutdown() {
            log.Info("Shutting down");

            // Erzwinge Beendigung nach 5 Minuten
            StartTimerKill();

            serverState.Shutdown();
            schuleServer.CloseAll(3000, "");
           
            ShutdownRequested?.Invoke(this, EventArgs.Empty);
        }

        void StartTimerKill() {
            const int minutes = 5; // hart nach 5 Min
            log.Info(string.Format("Kill-Timer wird gestartet: {0} Minuten", minutes));
            timerKill = new Timer(
                _ => {
                    log.Warn("Shutdown Timeout abgelaufen - Prozess hart beendet!");
                    // The forced stop also exits with code 0.
                    Environment.Exit(0);
                },
                null,
                (int)TimeSpan.FromMinutes(minutes).TotalMilliseconds,
                Timeout.Infinite
            );
        }

        /// <summary>
        /// Runs on a background thread, so it does not keep the process alive, and any line other
        /// than exit is ignored.
        /// </summary>
        void StartConsole() {
            var thread = new Thread(() => {
                while (true) {
                    var line = Console.ReadLine();

                    if (line == "exit") {
                        log.Info("Shutdown from console");
                        Shutdown();
                    }
                }
            });

            thread.IsBackground = true;
            thread.Start();
        }

        void StartNamedPipe() {
            var thread = new Thread(() => {
                while (true) {
                    // Handles one client at a time, and ReadToEnd waits until the client closes
                    // its end. The pipe is then disposed and a new one created for the next
                    // client.
                    using (var pipe = new NamedPipeServerStream("ValreRixOnline")) {
                        pipe.WaitForConnection();

                        using (var reader = new StreamReader(pipe)) {
                            var command = reader.ReadToEnd().Trim();

                            // Surrounding whitespace is trimmed, so exit followed by a newline
                            // also matches.
                            if (command == "exit") {
                                log.Info("Shutdown from pipe");
                                Shutdown();
                            }
                        }
                    }
                }
            });

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Schedules a one-shot Shutdown at AutoBackupTime, or 03:00 by default. For example, at
        /// 14:00 with 03:00 set, today's time has passed, so the timer fires 13 hours later at
        /// 03:00 the next day.
        /// </summary>
        void StartTimerShutdown() {
            DateTime currentTime, requiredTime;

            if (string.IsNullOrEmpty(config.AutoBackupTime)) {
                requiredTime = DateTime.Today.AddHours(3).AddMinutes(0);
            } else {
                // ParseExact throws on anything other than the HH:mm form, which makes the
                // constructor fail.
                currentTime = DateTime.ParseExact(config.AutoBackupTime, "HH:mm", CultureInfo.InvariantCulture);
                requiredTime = DateTime.Today.AddHours(currentTime.Hour).AddMinutes(currentTime.Minute);
            }

            if (DateTime.Now > requiredTime) {
                requiredTime = requiredTime.AddDays(1);
            }

            log.InfoFormat("Server wird neu gestartet: {0:dd.MM.yy HH:mm}", requiredTime);

            // The due time is the number of milliseconds until requiredTime, and an Infinite
            // period makes the timer fire once.
            timerShutdown = new Timer(
                 _ => {
                     log.Info("Shutdown timer");
                     Shutdown();
                 },
                 null,
                 (long)(requiredTime - DateTime.Now).TotalMilliseconds,
                 Timeout.Infinite
            );
        }

        /// <summary>
        /// Uses the same scheme for a one-shot backup at AutoBackupTime2, or 11:00 by default. The
        /// time is passed to Autobackup formatted as HH-mm, for example 11-00.
        /// </summary>
        void StartTimerAutoBackup() {
            var currentTime = DateTime.ParseExact(string.IsNullOrEmpty(config.AutoBackupTime2) ? "11:00" : config.AutoBackupTime2, "HH:mm", CultureInfo.InvariantCulture);
            var requiredTime = DateTime.Today.AddHours(currentTime.Hour).AddMinutes(currentTime.Minute);

            if (DateTime.Now > requiredTime) {
                requiredTime = requiredTime.AddDays(1);
            }

            log.InfoFormat("Automatisches Backup: {0:dd.MM.yy HH:mm}", requiredTime);

            timerAutobackup = new Timer(
                 _ => {
                     log.Info("Autobackup Timer");
                     // A failed backup is logged and the server keeps running.
                     try {
                         serverState.ConfigurationService.BackupService.Autobackup(requiredTime.ToString("HH-mm"));
                     } catch (Exception ex) {
                         log.Error(ex.Message, ex);
                     }
                 },
                 null,
                 (long)(requiredTime - DateTime.Now).TotalMilliseconds,
                 Timeout.Infinite
            );
        }

        /// <summary>
        /// Its ToString reports RUNNING or STARTING from IsRunning and is used as the value of the
        /// Lifecycle log property.
        /// </summary>
        class LifecycleProvider {
            readonly SchuleHost host;

            public LifecycleProvider(SchuleHost host) {
                this.host = host;
            }

            public override string ToString() => host.IsRunning ? "RUNNING" : "STARTING";
        }
    }
}
