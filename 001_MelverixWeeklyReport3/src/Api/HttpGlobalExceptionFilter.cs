/*
 * Turns any exception thrown in MVC actions or filters into a logged error plus a JSON
 * NormalResult reply sent with HTTP status 200, not an error status.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Infrastructure;
using System;

namespace Melverix.WeeklyReport3.Api
{
    public class HttpGlobalExceptionFilter : IExceptionFilter
    {
        private LogService logService;
        private JsonSerializerSettings config = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };
        public HttpGlobalExceptionFilter(LogService logService)
        {
            this.logService = logService;
        }
        public void OnException(ExceptionContext context)
        {
            logService.Error(ExceptionHelper.GetMessageAndStackTrace(context.Exception));
            // The reply holds a fixed prefix followed by the exception message, while the stack
            // trace goes only to the log.
            var returnResult = new NormalResult("系统内发生内部错误：" + ExceptionHelper.GetMessage(context.Exception));
            context.Result = new ContentResult()
            {
                Content = JsonConvert.SerializeObject(returnResult, Formatting.Indented, config),
                StatusCode = 200
            };
            // Marking the exception handled stops MVC from rethrowing it, so neither the developer
            // exception page nor the host sees it.
            context.ExceptionHandled = true;
        }
    }
}
