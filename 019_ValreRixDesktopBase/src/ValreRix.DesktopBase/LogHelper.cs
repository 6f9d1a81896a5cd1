/*
 * Sets up log4net from a configuration embedded in this assembly and records product, runtime and
 * OS details both in the log and as global properties. Outside the debugger it turns any unhandled
 * exception in the current AppDomain into a Fatal log entry and a process exit. Also adds ILog
 * overloads that log an exception under its own message.
 */
using RenriNex.Ambassador.Platform;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Timers;
using System.Windows.Threading;
using RenriNex.WebHelper;
using log4net.Core;

namespace ValreRix.Desktop
{
  public static class LogHelper
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static void Initialize()
    {
      var assembly = Assembly.GetExecutingAssembly();
      var configResourceName = "ValreRix.DesktopBase.log4net.release.config";



      // Set before configuration runs, so it is already present when the configured appenders
      // start; the name comes from the assembly that called Initialize.
      GlobalContext.Properties["ExeFileName"] = Path.GetFileNameWithoutExtension(Assembly.GetCallingAssembly().Location);

      using (var stream = assembly.GetManifestResourceStream(configResourceName))
      {
        XmlConfigurator.Configure(stream);
      }

      var configurationMessages = LogManager.GetRepository().ConfigurationMessages;

      // Configuration problems fail startup only under a debugger; otherwise they are ignored.
      if (Debugger.IsAttached && configurationMessages.Count > 0)
      {
        throw new Exception("Invalid log4net config");
      }


      var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location);
      log.Info($"ProductName: {versionInfo.ProductName}");
      log.Info($"ProductVersion: {versionInfo.ProductVersion}");
      log.Info($"ClrVersion: {Environment.Version}");
      log.Info($"OSVersion: {Environment.OSVersion}");

      GlobalContext.Properties["ProductName"] = versionInfo.ProductName;
      GlobalContext.Properties["ProductVersion"] = versionInfo.ProductVersion;
      GlobalContext.Properties["ClrVersion"] = Environment.Version;
      GlobalContext.Properties["OSVersion"] = Environment.OSVersion;

      // With a debugger attached, unhandled exceptions are left to the debugger.
      if (!Debugger.IsAttached)
      {
        AppDomain.CurrentDomain.UnhandledException += (object sender, UnhandledExceptionEventArgs e) =>
        {
          // The exception object may be a non-Exception or null, so all three cases end in Exit
          // with a wrapped AppDomainException.
          var ex = e.ExceptionObject as Exception;

          if (ex != null)
          {
            Exit(new AppDomainException(ex));
          }
          else if (e.ExceptionObject != null)
          {
            Exit(new AppDomainException(e.ExceptionObject.ToString()));
          }
          else
          {
            Exit(new AppDomainException("UnhandledException"));
          }
        };
      }
    }

    public static void Debug(this ILog log, Exception ex)
    {
      log.Debug(ex.Message, ex);
    }

    public static void Info(this ILog log, Exception ex)
    {
      log.Info(ex.Message, ex);
    }

    public static void Warn(this ILog log, Exception ex)
    {
      log.Warn(ex.Message, ex);
    }

    public static void Error(this ILog log, Exception ex)
    {
      log.Error(ex.Message, ex);
    }

    public static void Fatal(this ILog log, Exception ex)
    {
      log.Fatal(ex.Message, ex);
    }

    /// <summary>
    /// Logs as Fatal and ends the process with exit code 1; it does not return.
    /// </summary>
    public static void Exit(Exception ex)
    {
      log.Fatal(ex.Message, ex);

      Environment.Exit(1);
    }
  }
}
