/*
 * Returns the download item whose Guid is passed in the query parameter named query, as a file
 * with its own content type and file name, or 404 when the service has no such item.
 */
using RenriNex.ValreRix.Platform;
using Microsoft.AspNetCore.Mvc;
using System;

namespace ValreRix.ServerCore.Controllers {
    [Route("[controller]")]
    public class DownloadController : Controller {
        [HttpGet]
        public IActionResult Get([FromQuery(Name = "query")] string id) {
            // new Guid throws on a missing or malformed value, so such requests fail before the
            // lookup and never reach the 404 branch.
            var data = DownloadService.Instance.GetItem(new Guid(id));

            if (data != null) {
                return File(data.GetStream(), data.ContentType, data.FileName);
            } else {
                return NotFound();
            }
        }
    }
}
