namespace ValreRix.ServerCore.Controllers
{
    using RenriNex.Remoting.Server;
    using Microsoft.AspNetCore.Mvc;
    using System.Diagnostics;
    using System.IO;
    using System;

    [Route("api")]
    public class LoggingController : Controller
    {
        [HttpPut]
        [Route("logexception")]
        public IActionResult LogException()
        {
            if (!Debugger.IsAttached)
            {
                string token = Request.Query["Token"];

                if (!Guid.TryParse(token, out Guid tokenGuid) || tokenGuid != AppToken.Guid)
                    return Unauthorized();
            }
            using (var sr = new StreamReader(Request.Body))
            {
                var message = sr.ReadToEnd();
                ServerRepository.LogException(new ClientException(message));
            }
            return Ok();
        }
    }
}
