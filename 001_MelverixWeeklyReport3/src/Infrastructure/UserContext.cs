/*
 * Holds one login session: the token, the login time and the logged-in user's data.
 */
using System;
using Melverix.WeeklyReport3.Models.Dto;

namespace Melverix.WeeklyReport3.Infrastructure
{
    /// <summary>
    /// 登录会话
    /// </summary>
    public class UserContext
    {
        public string Token { get; set; }
        public DateTime LoginTime { get; set; }
        public UserOutDto User { get; set; }
    }
}
