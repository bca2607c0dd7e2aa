namespace Melverix.WeeklyReport3.Infrastructure
{
    /// <summary>
    /// 配置节 "WeeklyReport"
    /// </summary>
    public class AppSettings
    {
        public EnvironmentSettings Environment { get; set; } = new EnvironmentSettings();

        /// <summary>
        /// 初始化本地域时管理员admin的密码
        /// </summary>
        public string AdminPassword { get; set; }
    }

    /// <summary>
    /// 运行环境
    /// </summary>
    public class EnvironmentSettings
    {
        /// <summary>
        /// 网站地址
        /// </summary>
        public string WebAddress { get; set; }
    }
}
