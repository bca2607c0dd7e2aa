using System;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 用户登录上下文
    /// </summary>
    public class UserContextDto
    {
        /// <summary>
        /// 登录Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 登录时刻
        /// </summary>
        public DateTime LoginTime { get; set; }
    }
}
