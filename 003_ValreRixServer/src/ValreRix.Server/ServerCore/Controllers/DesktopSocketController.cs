/*
 * Exposes a socket-like session over plain HTTP POST calls: the client posts to open, then calls
 * receive and close with an id in the route. Every call goes to the RequestSocketServer picked for
 * this controller type. Session exceptions raised by that server become HTTP status codes.
 */
using log4net;
using RenriNex.Ambassador.Platform;
using RenriNex.Remoting.Server;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace ValreRix.ServerCore.Controllers {
    [Route("[controller]")]
    public class DesktopSocketController : Controller {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        readonly IHttpContextAccessor httpContextAccessor;
        readonly RequestSocketServer socketServer;

        public DesktopSocketController(IHttpContextAccessor httpContextAccessor, Func<Type, RequestSocketServer> socketServerProvider) {
            this.httpContextAccessor = httpContextAccessor;
            // The provider registered in SchuleHost returns the desktop socket server for this
            // type and the remoting server for any other type.
            this.socketServer = socketServerProvider.Invoke(typeof(DesktopSocketController));
        }

        [Route("open"), HttpPost]
        public int Open() {
            using (var reader = new StreamReader(Request.Body)) {
                var content = reader.ReadToEnd();
                var remoteAddress = httpContextAccessor.HttpContext.Connection.RemoteIpAddress;

                // The int returned by the socket server is sent back as the response body.
                return socketServer.ProcessRequestOpen(content, remoteAddress);
            }
        }

        [Route("receive/{id}"), HttpPost]
        public async Task<IActionResult> Receive(int id) {
            try {
                var response = await socketServer.ProcessRequestReceiveAsync(id);

                // A null response is answered with 204 No Content, and any other value with 200
                // and the value.
                return response == null ? NoContent() : (IActionResult)Ok(response);
            } catch (RequestSocketServer.SessionNotFoundException) {
                return NotFound();
            } catch (RequestSocketServer.SessionClosedException) {
                // A session that exists but is closed yields 410 Gone, which is distinct from the
                // 404 given for an unknown id.
                return StatusCode((int)System.Net.HttpStatusCode.Gone);
            }
        }

        [Route("close/{id}"), HttpPost]
        public IActionResult Close(int id) {
            try {
                socketServer.ProcessRequestClose(id);

                return Ok();
            } catch (RequestSocketServer.SessionNotFoundException) {
                return NotFound();
            }
        }
    }
}
