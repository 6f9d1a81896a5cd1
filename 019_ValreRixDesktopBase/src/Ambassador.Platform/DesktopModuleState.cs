/*
 * Per-module status: download state, installed and running versions, and whether the module has
 * windows.
 */
using System;
using RenriNex.Remoting.Server;

namespace RenriNex.Ambassador.Platform
{
    public class DesktopModuleState
    {
        public DownloadState DownloadState { get; set; }
        public Version InstalledVersion { get; set; }
        public Version RunningVersion { get; set; }

        public bool HasWindows { get; set; }
    }
}
