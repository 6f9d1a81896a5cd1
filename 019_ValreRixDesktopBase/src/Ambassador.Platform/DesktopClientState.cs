/*
 * Snapshot of a desktop client: desktop ids, machine and runtime details, optional memory figures,
 * download and version info, and per-module states.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.Ambassador.Platform
{
    public class DesktopClientState
    {
        public IEnumerable<Guid> DesktopIds { get; set; }

        public string MachineName { get; set; }

        public string DotNetVersion { get; set; }

        public long? FreeMemory { get; set; }

        public long? UsedMemory { get; set; }

        public DownloadState DownloadState { get; set; }

        public Version RunningVersion { get; set; }

        /// <summary>
        /// Starts empty so entries can be added without a null check.
        /// </summary>
        public IDictionary<string, DesktopModuleState> ModuleStates { get; set; } =
            new Dictionary<string, DesktopModuleState>();
    }
}
