/*
 * Guards the actions of controllers derived from WeeklyReportControllerBase. Before the action
 * runs, it reads the Token header and looks the session up through UserContextManager. It then
 * either ends the request with a JSON failure body or hands the token and user context to the
 * controller. Controllers of other types, and actions that carry IAllowAnonymous metadata, pass
 * through untouched.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Melverix.WeeklyReport3.Api.Controllers;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Core;
using System.Linq;

namespace Melverix.WeeklyReport3.Api
{
    /// <summary>
    /// Finds the session of the request header "Token" for controllers derived from
    /// WeeklyReportControllerBase; without a valid session the request is answered with a failed
    /// NormalResult, unless the action allows anonymous access.
    /// </summary>
    public class AuthenticationFilter : IActionFilter
    {
        private readonly UserContextManager _userContextManager;
        /// <summary>
        /// Camel-case property names for the failure body, which is serialised here by hand;
        /// indented formatting is chosen at the call.
        /// </summary>
        private readonly JsonSerializerSettings config = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public AuthenticationFilter(UserContextManager userContextManager)
        {
            _userContextManager = userContextManager;
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            if (!(context.Controller is WeeklyReportControllerBase controller)
                || context.ActionDescriptor.EndpointMetadata.OfType<IAllowAnonymous>().Any())
            {
                return;
            }
            string token = context.HttpContext.Request.Headers["Token"];
            // An empty or missing header skips the lookup, so GetSession is only called with a
            // non-empty token.
            var userContext = string.IsNullOrEmpty(token) ? null : _userContextManager.GetSession(token);
            if (userContext == null)
            {
                // Setting Result stops the action from running; the failure goes out with HTTP
                // status 200, so clients must read the body rather than the status code.
                context.Result = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new NormalResult("未登录或登录已过期，请重新登录"), Formatting.Indented, config),
                    ContentType = "application/json",
                    StatusCode = 200
                };
                return;
            }
            controller.Token = token;
            controller.UserContext = userContext;
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }
    }
}
