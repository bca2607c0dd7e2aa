namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 用户登录参数
    /// </summary>
    public class UserLoginArgs
    {
        /// <summary>
        /// 工号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
    }
}
