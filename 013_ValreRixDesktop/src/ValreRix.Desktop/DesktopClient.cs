using RenriNex.Ambassador.Platform;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace ValreRix.Desktop
{
    public class DesktopClient : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly PostQueue stateQueue;
        private readonly UpdateMySelf updateMySelf;
        private readonly IEnumerable<DesktopModule> modules;
        private readonly IEnumerable<Guid> desktopIds;
        private readonly PerformanceCounter freeMemoryCounter;
        private readonly PerformanceCounter usedMemoryCounter;
        private bool isDisposed;
        private bool hasLoggedException;

        public DesktopClient(DesktopConfiguration configuration, IEnumerable<DesktopModule> modules)
        {
            this.modules = modules;
            this.BaseUri = configuration.GetBaseUri();
            this.desktopIds = configuration.DesktopIds;
            stateQueue = new PostQueue(new Uri(configuration.GetBaseUri(), "/desktop/state"));
            if (Environment.OSVersion.Version >= new Version(6, 1, 0, 0))
            {
                try
                {
                    freeMemoryCounter = new PerformanceCounter("Memory", "Available Bytes");
                    usedMemoryCounter = new PerformanceCounter("Process", "Working Set - Private", Process.GetCurrentProcess().ProcessName);
                }
                catch (Exception) { }
            }
            foreach (var module in modules)
            {
                module.StateChanged += Module_StateChanged;
            }

            updateMySelf = new UpdateMySelf(configuration.GetBaseUri(), modules);
            updateMySelf.DownloadStateChanged += UpdateMySelf_DownloadStateChanged;
            updateMySelf.CloseEvent += UpdateMySelf_CloseEvent;
            Receiver = new Receiver(configuration.GetBaseUri(), configuration.DesktopIds);
            Receiver.MessageReceived += Receiver_MessageReceived;
            Receiver.IsOnlineChanged += Receiver_IsOnlineChanged;
            Receiver.Closed += Receiver_Closed;
            Receiver.Failed += Receiver_Failed;
        }

        public void Dispose()
        {
            this.isDisposed = true;
            stateQueue.Dispose();
            foreach (var module in modules)
            {
                module.StateChanged -= Module_StateChanged;
            }
            updateMySelf.DownloadStateChanged -= UpdateMySelf_DownloadStateChanged;
            updateMySelf.CloseEvent -= UpdateMySelf_CloseEvent;

            Receiver.MessageReceived -= Receiver_MessageReceived;
            Receiver.IsOnlineChanged -= Receiver_IsOnlineChanged;
            Receiver.Closed -= Receiver_Closed;
            Receiver.Failed -= Receiver_Failed;
            Receiver.Stop();
        }

        public Receiver Receiver { get; }

        public Uri BaseUri { get; }

        public DesktopClientState State => new DesktopClientState()
        {
            DesktopIds = desktopIds,
            MachineName = Environment.MachineName,
            FreeMemory = (long?)freeMemoryCounter?.NextValue(),
            UsedMemory = (long?)usedMemoryCounter?.NextValue(),
            DotNetVersion = DotNetVersion.CheckFor45PlusVersion(),
            DownloadState = this.updateMySelf.DownloadState,
            RunningVersion = this.updateMySelf.LocalVersion,
            ModuleStates = this.modules.ToDictionary(m => m.ModuleName, m => m.State),
        };

        public void Start()
        {
            updateMySelf.ForceUpdateIfNecessary().ContinueWith(task =>
            {
                if (!this.isDisposed)
                {
                    try
                    {
                        if (!task.Result)
                        {
                            Receiver.Start();
                        }
                    }
                    catch (AggregateException e)
                    {
                        if (!this.hasLoggedException)
                        {
                            this.hasLoggedException = true;
                            log.Error(e.GetBaseException());
                        }

                        TaskHelper.Delay(TimeSpan.FromSeconds(1)).ContinueWith(delay =>
                        {
                            Start();
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public bool TryShutdownModules(bool force = false)
        {
            foreach (var module in modules)
            {
                if (!module.TryUnload(force))
                {
                    return false;
                }
            }

            return true;
        }

        private void Module_StateChanged(object sender, EventArgs e)
        {
            PostState();
        }

        private void Receiver_MessageReceived(object sender, HttpSocketClientSession.MessageEventArgs e)
        {
            var message = JsonConvert.DeserializeObject<DesktopMessage>(e.Message);
            modules.FirstOrDefault(m => m.ModuleName == message.ModuleName)?.ProcessMessage(BaseUri, message.Message);
        }

        private void Receiver_IsOnlineChanged(object sender, EventArgs e)
        {
            if (Receiver.IsOnline)
            {
                log.Info("Receiver online");
                hasLoggedException = false;
                PostStateInterval();
                try
                {
                    updateMySelf.Execute();
                }
                catch (Exception ex)
                {
                    log.Info(ex.Message, ex);
                }

                try
                {
                    foreach (var module in modules)
                    {
                        module.Update(BaseUri);
                    }
                }
                catch (Exception ex)
                {
                    log.Info(ex.Message, ex);
                }
            }
            else
            {
                log.Info("Receiver offline");
            }
        }

        private void Receiver_Failed(object sender, EventArgs e)
        {
            TaskHelper.Delay(TimeSpan.FromSeconds(1)).ContinueWith(delay =>
            {
                Start();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void Receiver_Closed(object sender, EventArgs e)
        {
            log.Info("Receiver closed");
            TaskHelper.Delay(TimeSpan.FromSeconds(1)).ContinueWith(delay =>
            {
                Start();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void UpdateMySelf_DownloadStateChanged(object sender, EventArgs e)
        {
            PostState();
        }

        private void UpdateMySelf_CloseEvent(object sender, UpdateMySelf.ForceEventArgs e)
        {
            if (!this.TryShutdownModules(e.Force) && !e.Force)
            {
                return;
            }

            Application.Current.Shutdown();
        }

        private void PostState()
        {
            stateQueue.PostAsync(JsonConvert.SerializeObject(this.State));
        }

        private void PostStateInterval()
        {
            if (!this.isDisposed)
            {
                PostState();
                TaskHelper.Delay(TimeSpan.FromSeconds(60)).ContinueWith(delay =>
                {
                    PostStateInterval();
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
    }
}
