/*
 * Base controller holding the login Token and the UserContext whose User supplies the domain, user
 * and organization ids.
 */
using Microsoft.AspNetCore.Mvc;
using Melverix.WeeklyReport3.Infrastructure;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    public class WeeklyReportControllerBase : ControllerBase
    {
        /// <summary>
        /// 登录后的token
        /// </summary>
        public string Token { get; set; }

        public UserContext UserContext { get; set; }

    }
}
