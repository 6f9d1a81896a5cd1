/*
 * Contract for a loaded module: base Uri, window and shutdown events, message handling, and
 * optional forced shutdown.
 */
using System;

namespace ValreRix.Desktop
{
    public interface IDesktopModuleInstance
    {
        event EventHandler HasWindowsChanged;
        event EventHandler AppDomainShutdownRequested;

        Uri UriBase { get; set; }

        bool HasWindows { get; }

        void ProcessMessage(string message);

        bool TryShutdown(bool force = false);
    }
}
