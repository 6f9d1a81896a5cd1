using RenriNex.Remoting.Server;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ValreRix.ServerCore.Controllers
{
    [Route("[controller]")]
    public class RemotingController : Controller
    {
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly RequestSocketServer server;

        public RemotingController(IHttpContextAccessor httpContextAccessor, Func<Type, RequestSocketServer> socketServerProvider)
        {
            this.httpContextAccessor = httpContextAccessor;
            server = socketServerProvider(typeof(RemotingController));
        }

        [HttpPost]
        [Route("open")]
        public IActionResult Open()
        {
            using (StreamReader sr = new StreamReader(Request.Body))
            {
                var request = sr.ReadToEnd();
                var sessionId = server.ProcessRequestOpen(request, httpContextAccessor.HttpContext.Connection.RemoteIpAddress);
                return Content(sessionId.ToString());
            }
        }

        [HttpPost]
        [Route("send/{id}")]
        public IActionResult Send(int id)
        {
            try
            {
                using (var sr = new StreamReader(Request.Body))
                {
                    var request = sr.ReadToEnd();
                    server.ProcessRequestSend(id, request);
                    return Content(string.Empty);
                }
            }
            catch (RequestSocketServer.SessionNotFoundException)
            {
                return NotFound();
            }
        }

        [HttpPost]
        [Route("receive/{id}")]
        public async Task<IActionResult> Receive(int id)
        {
            try
            {
                var result = await server.ProcessRequestReceiveAsync(id);
                return (result == null) ? Content(string.Empty) : (IActionResult)Ok(result);
            }
            catch (RequestSocketServer.SessionNotFoundException)
            {
                return NotFound();
            }
            catch (RequestSocketServer.SessionClosedException)
            {
                return StatusCode((int)System.Net.HttpStatusCode.Gone);  // 410 - Gone ressource permanently closed
            }
        }

        [HttpPost]
        [Route("close/{id}")]
        public IActionResult Close(int id)
        {
            try
            {
                server.ProcessRequestClose(id);
                return Ok();
            }
            catch (RequestSocketServer.SessionNotFoundException)
            {
                return NotFound();
            }
        }
    }
}
