namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 重置密码
    /// </summary>
    public class ResetPasswordArgs
    {
        /// <summary>
        /// 短信验证码
        /// </summary>
        public string ValidationCode { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Cellphone { get; set; }

        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword { get; set; }
    }
}
