/*
 * Pairs a module name with a string payload, given either directly or serialized to JSON from any
 * object.
 */
using System;

using Newtonsoft.Json;

namespace RenriNex.Ambassador.Platform
{
    public class DesktopMessage
    {
        public DesktopMessage(DesktopModuleDescription moduleDescription, string message)
        {
            this.ModuleName = moduleDescription.ModuleName;
            // A null message throws; a null moduleDescription fails earlier, when its name is
            // read.
            this.Message = message ?? throw new ArgumentNullException(nameof(message));
        }

        public DesktopMessage(DesktopModuleDescription moduleDescription, object obj)
        {
            this.ModuleName = moduleDescription.ModuleName;
            this.Message = JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Leaves both properties null.
        /// </summary>
        public DesktopMessage()
        {
        }

        public string ModuleName { get; set; }
        public string Message { get; set; }
    }
}
