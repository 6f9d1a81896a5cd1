using System;
using System.IO;
using System.Reflection;
using System.Net;
using System.Windows;

namespace ValreRix.Desktop
{
    public class AssemblyResolver
    {
        static AssemblyResolver()
        {
            try
            {
                var dllDir = AppDomain.CurrentDomain.BaseDirectory;
                var serverConfig = ServerConfiguration.Decode(Path.GetFileName(Assembly.GetExecutingAssembly().Location));
                if (serverConfig == null)
                {
                    string productName = System.Windows.Forms.Application.ProductName;
                    string appDataPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
                    string settingsFilePath = Path.Combine(appDataPath, "settings.json");
                    if (File.Exists(settingsFilePath))
                    {
                        serverConfig = ServerConfigurationSerializer.Deserialize(File.ReadAllText(settingsFilePath));
                    }
                    else
                    {
                        LogError($"No ServerConfiguration found at {settingsFilePath}");
                    }
                }
                else
                {
                    dllDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValreRix.Desktop");
                    if (Directory.Exists(dllDir))
                    {
                        Directory.Delete(dllDir, true);
                    }

                    Directory.CreateDirectory(dllDir);
                }

                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                {
                    try
                    {
                        var requestedAssemblyName = new AssemblyName(e.Name);
                        var dllFileName = requestedAssemblyName.Name.EndsWith(".dll") ? requestedAssemblyName.Name : requestedAssemblyName.Name + ".dll";
                        if (requestedAssemblyName.Name.EndsWith(".resources"))
                        {
                            return null;
                        }

                        var dllPath = Path.Combine(dllDir, dllFileName);
                        lock (typeof(AssemblyResolver))
                        {
                            if (File.Exists(dllPath))
                            {
                                return Assembly.LoadFile(dllPath);
                            }

                            if (serverConfig == null)
                            {
                                return null;
                            }

                            Uri url = new Uri(serverConfig.GetBaseUri(), $"Desktop/{dllFileName}");
                            var wc = new WebClient();
                            wc.Proxy = WebRequest.GetSystemWebProxy();
                            try
                            {
                                wc.DownloadFile(url, dllPath);
                                return Assembly.LoadFile(dllPath);
                            }
                            catch (WebException ex)
                            {
                                LogError($"Error downloading {url}: {ex}");
                                return null;
                            }
                            catch (IOException)
                            {
                                return Assembly.LoadFile(dllPath);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogError($"Error resolving assembly {e.Name}: {ex}");
                        throw;
                    }
                };
            }
            catch (Exception ex)
            {
                LogError($"Error setting up assembly resolver: {ex}");
                throw;
            }
        }
        private static void LogError(string error)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"error-{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")}.txt"), error);
        }
    }
}
