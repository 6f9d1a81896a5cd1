/*
 * HTTP API for a client-side form editor. It records window state and window closing, and it
 * reads, lists, saves and attaches forms through the injected FormularService. Each form endpoint
 * first builds its arguments from the query string. It answers 401 when the Token differs from
 * AppToken.Guid, and this check is skipped while a debugger is attached. Request bodies are read
 * whole as JSON and deserialized with Newtonsoft.Json before they reach the service.
 */
using RenriNex.ValreRix.Platform;
using RenriNex.ValreRix.Basismodul;
using RenriNex.Remoting.Server;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Diagnostics;

namespace ValreRix.ServerCore.Controllers {
    [Route("api")]
    public class FormularController : Controller {
        readonly FormularService formularService;

        public FormularController(FormularService formularService) {
            this.formularService = formularService;
        }

        [Route("window/{windowId}/state"), HttpPost]
        public void PostWindowState(Guid windowId) {
            using (var reader = new StreamReader(Request.Body)) {
                var json = reader.ReadToEnd();
                var state = JsonConvert.DeserializeObject<FormularClientEditorWindowState>(json);

                // The window id comes from the route and the state object from the JSON body.
                formularService.SetState(windowId, state);
            }
        }

        [Route("window/{windowId}/close"), HttpPost]
        public void PostWindowClose(Guid windowId) {
            formularService.CloseWindow(windowId);
        }

        [HttpGet, Route("getformular")]
        public IActionResult GetFormular() {
            var parameter = ParseClientEditorArgs();

            // The query is parsed before the token is checked, so a missing or malformed IsSystem
            // or Token value throws here instead of producing 401.
            if (!Debugger.IsAttached && parameter.Token != AppToken.Guid) {
                return Unauthorized();
            }

            // The result is serialized with JsonConvert and returned as content, whereas
            // GetEigeneFormulare returns its result through Ok and MVC's formatter.
            return Content(JsonConvert.SerializeObject(formularService.GetFormular(parameter)));
        }

        [HttpGet, Route("geteigeneformulare")]
        public IActionResult GetEigeneFormulare() {
            var parameter = ParseClientEditorArgs();

            if (!Debugger.IsAttached && parameter.Token != AppToken.Guid) {
                return Unauthorized();
            }

            return Ok(formularService.GetEigeneFormulare(parameter));
        }

        [HttpPut, Route("putformular")]
        public IActionResult PutFormular() {
            var parameter = ParseClientEditorArgs();

            if (!Debugger.IsAttached && parameter.Token != AppToken.Guid) {
                return Unauthorized();
            }

            using (var reader = new StreamReader(Request.Body)) {
                var json = reader.ReadToEnd();
                // The body must hold a JSON Formular, which is passed to the service together with
                // the parsed query arguments.
                var formular = JsonConvert.DeserializeObject<Formular>(json);

                formularService.PutFormular(parameter, formular);

                return Ok();
            }
        }

        [HttpPut, Route("attachformular")]
        public IActionResult AttachFormular() {
            var parameter = ParseClientEditorArgs();

            if (!Debugger.IsAttached && parameter.Token != AppToken.Guid) {
                return Unauthorized();
            }

            using (var reader = new StreamReader(Request.Body)) {
                var json = reader.ReadToEnd();
                var formular = JsonConvert.DeserializeObject<Formular>(json);

                formularService.AttachFormular(parameter, formular);

                return Ok();
            }
        }

        /// <summary>
        /// Maps query parameters onto FormularClientEditorArgs, and EmpfängerIds is read from the
        /// key EmpfaengerIds. Plain string fields stay null when absent. IsSystem and Token are
        /// required, because bool.Parse and new Guid throw on null or invalid text. MandantId is
        /// optional: MandantId=7 gives 7, while a missing or non-numeric value gives null.
        /// </summary>
        FormularClientEditorArgs ParseClientEditorArgs() => new FormularClientEditorArgs() {
            Definition = (string)Request.Query["Definition"],
            Name = (string)Request.Query["Name"],
            NewName = (string)Request.Query["NewName"],
            IsSystem = bool.Parse((string)Request.Query["IsSystem"]),
            EmpfängerIds = (string)Request.Query["EmpfaengerIds"],
            ImportGuid = (string)Request.Query["ImportGuid"],
            ImportPath = (string)Request.Query["ImportPath"],
            MandantId = int.TryParse((string)Request.Query["MandantId"], out var mandantId) ? mandantId : (int?)null, // ohne bei einer Schule (MandantId null)
            Token = new Guid((string)Request.Query["Token"])
        };
    }
}
