using RenriNex.Ambassador.Platform;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ValreRix.Desktop
{
    public class InstallMySelf
    {
        private const string SetConfigurationCommand = "SetConfiguration";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string destPath;
        private readonly string destFilePath;
        private readonly string settingsPath;
        private readonly string exePath = Assembly.GetExecutingAssembly().Location;
        private readonly string exeFileNameWoExtension = Application.ProductName;

        public static string CommandPipeName => Environment.UserName + "_ValreRixDesktop";

        public InstallMySelf()
        {
            destPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), exeFileNameWoExtension);
            destFilePath = Path.Combine(destPath, exeFileNameWoExtension + ".exe");
            settingsPath = Path.Combine(this.destPath, "settings.json");
        }

        public event EventHandler<DesktopConfigurationEventArgs> ConfigurationChanged;

        public bool FirstInstall()
        {
            if (exePath != destFilePath && !Debugger.IsAttached)
            {
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }

                while (!TryCopy())
                {
                    Thread.Sleep(1000);
                }

                ReadConfiguration();
                Process.Start(destFilePath);
                return true;
            }
            return false;
        }

        private bool TryCopy()
        {
            try
            {
                File.Copy(exePath, destFilePath, true);
                foreach (var dll in Directory.GetFiles(destPath, "*.dll"))
                {
                    File.Delete(dll);
                }

                return true;
            }
            catch (IOException)
            {
            }

            return false;
        }

        public void RegisterAutostart()
        {
            if (File.Exists(destFilePath))
            {
                try
                {
                    using (RegistryKey runKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", false))
                    {
                        if (runKey.GetValue(exeFileNameWoExtension) as string != destFilePath)
                        {
                            Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true).SetValue(exeFileNameWoExtension, destFilePath, Microsoft.Win32.RegistryValueKind.String);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public DesktopConfiguration ReadConfiguration()
        {
            try
            {
                DesktopConfiguration configuration = DesktopConfiguration.Decode(Path.GetFileName(exePath));
                configuration = WriteConfiguration(configuration);
                return configuration;
            }
            catch (IOException ioEx)
            {
                log.Info(ioEx.Message, ioEx);
            }
            catch (UnauthorizedAccessException uaEx)
            {
                log.Info(uaEx.Message, uaEx);
            }

            return null;
        }

        private DesktopConfiguration MergeConfiguration(DesktopConfiguration configuration)
        {
            if (File.Exists(settingsPath))
            {
                var json = File.ReadAllText(settingsPath);
                try
                {
                    var mergedConfiguration = JsonConvert.DeserializeObject<DesktopConfiguration>(json);
                    if (configuration != null)
                    {
                        mergedConfiguration.Protocol = configuration.Protocol;
                        mergedConfiguration.Hostname = configuration.Hostname;
                        mergedConfiguration.Port = configuration.Port;
                        mergedConfiguration.DesktopIds = mergedConfiguration.DesktopIds.Union(configuration.DesktopIds);
                    }

                    return mergedConfiguration;
                }
                catch (Exception ex)
                {
                    log.Error($"Error reading settings.json, content ignored:\n{json}", ex);
                    return configuration;
                }
            }

            return configuration;
        }

        public DesktopConfiguration WriteConfiguration(DesktopConfiguration config)
        {
            config = MergeConfiguration(config);
            if (config != null)
            {
                File.WriteAllText(this.settingsPath, JsonConvert.SerializeObject(config));
            }

            return config;
        }

        public void SendConfiguration()
        {
            if (exePath != destFilePath)
            {
                DesktopConfiguration configuration = DesktopConfiguration.Decode(Path.GetFileName(exePath));
                if (configuration != null)
                {
                    SendConfiguration(configuration);
                }
            }
        }

        public void StartCommandPipe()
        {
            var thread = new Thread(() =>
            {
                while (true)
                {
                    var pipeServer = new NamedPipeServerStream(CommandPipeName);
                    pipeServer.WaitForConnection();
                    using (var sr = new StreamReader(pipeServer))
                    {
                        string json = sr.ReadToEnd().Trim();
                        log.Debug($"Received pipe command: {json}");
                        var command = JsonConvert.DeserializeObject<DesktopPipeCommand>(json);
                        if (command.Name == SetConfigurationCommand)
                        {
                            var configuration = JsonConvert.DeserializeObject<DesktopConfiguration>(command.Content);
                            this.ConfigurationChanged?.Invoke(this, new DesktopConfigurationEventArgs(configuration));
                        }
                    }
                }
            })
            {
                IsBackground = true
            };
            thread.Start();
        }

        private void SendConfiguration(DesktopConfiguration configuration)
        {
            var pipeClient = new NamedPipeClientStream(CommandPipeName);
            if (!Debugger.IsAttached && CanConnect(pipeClient))
            {
                using (var sw = new StreamWriter(pipeClient))
                {
                    var command = new DesktopPipeCommand()
                    {
                        Name = SetConfigurationCommand,
                        Content = JsonConvert.SerializeObject(configuration),
                    };
                    sw.WriteLine(JsonConvert.SerializeObject(command));
                }
            }
        }

        [DebuggerNonUserCode()]
        private bool CanConnect(NamedPipeClientStream pipeClient)
        {
            try
            {
                pipeClient.Connect(100);
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        public class DesktopConfigurationEventArgs : EventArgs
        {
            public DesktopConfigurationEventArgs(DesktopConfiguration configuration)
            {
                Configuration = configuration;
            }

            public DesktopConfiguration Configuration { get; }
        }
    }
}
