namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 重置密码结果
    /// </summary>
    public class ResetPasswordResult
    {
        /// <summary>
        /// 工号
        /// </summary>
        public string Account { get; set; }
    }
}
