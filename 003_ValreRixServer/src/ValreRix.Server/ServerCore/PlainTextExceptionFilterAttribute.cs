using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Ausnahmen der Controller: protokollieren und als Klartext (Status 500) an den Client.
    /// </summary>
    public class PlainTextExceptionFilterAttribute : ExceptionFilterAttribute {
        static readonly ILog log = LogManager.GetLogger(typeof(PlainTextExceptionFilterAttribute));

        public override void OnException(ExceptionContext context) {
            log.Error(context.Exception.Message, context.Exception);

            context.Result = new ContentResult {
                Content = context.Exception.Message,
                ContentType = "text/plain; charset=utf-8",
                StatusCode = (int)System.Net.HttpStatusCode.InternalServerError
            };
            context.ExceptionHandled = true;
        }
    }
}
