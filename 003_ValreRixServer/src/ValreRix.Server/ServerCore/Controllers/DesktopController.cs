using RenriNex.Ambassador.Platform;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ValreRix.ServerCore.Controllers {
    /// <summary>
    /// Zustand und Versionen für den Desktop-Client (ValreRix.Desktop).
    /// </summary>
    [Route("[controller]")]
    public class DesktopController : Controller {
        readonly DesktopService desktopService;

        public DesktopController(DesktopService desktopService) {
            this.desktopService = desktopService;
        }

        // der Client meldet seinen Zustand für alle seine Desktop-Ids
        [Route("state"), HttpPost]
        public IActionResult PostState() {
            using (var reader = new StreamReader(Request.Body)) {
                var state = JsonConvert.DeserializeObject<DesktopClientState>(reader.ReadToEnd());

                foreach (var desktopId in state.DesktopIds) {
                    desktopService.SetState(desktopId, state);
                }

                return Ok();
            }
        }

        // ein Desktop-Modul (der PDF-Drucker) meldet den Zustand einer Instanz, auf die ein DesktopDialogModel wartet
        [Route("instance/{instanceId}/state"), HttpPost]
        public IActionResult PostInstanceState(Guid instanceId) {
            using (var reader = new StreamReader(Request.Body)) {
                desktopService.SetInstanceState(instanceId, JsonConvert.DeserializeObject<DesktopInstanceState>(reader.ReadToEnd()));

                return Ok();
            }
        }

        // ... und ihr Ende mit dem Ergebnis des Dialogs (true, false oder null)
        [Route("instance/{instanceId}/close"), HttpPost]
        public IActionResult PostInstanceClose(Guid instanceId) {
            using (var reader = new StreamReader(Request.Body)) {
                desktopService.CloseInstance(instanceId, JsonConvert.DeserializeObject<bool?>(reader.ReadToEnd()));

                return Ok();
            }
        }

        [Route("desktopversion"), HttpGet]
        public string GetDesktopVersion() => desktopService.GetDesktopVersion().ToString();

        [Route("moduleversion/{moduleName}"), HttpGet]
        public string GetModuleVersion(string moduleName) => desktopService.GetModuleVersion(moduleName).ToString();

        // ein Client mit anderer Schnittstellen-Version muss sich neu installieren: Adresse des aktuellen Desktop-Clients, sonst leer
        [Route("updateurlifnecessary/{apiVersion}"), HttpGet]
        public string GetUpdateUrlIfNecessary(string apiVersion) =>
            new Version(apiVersion) != DesktopConfiguration.CurrentApiVersion ? "/Desktop/ValreRix.Desktop.exe" : string.Empty;
    }
}
