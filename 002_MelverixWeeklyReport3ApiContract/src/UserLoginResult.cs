using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models.Dto;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 用户登录结果
    /// </summary>
    public class UserLoginResult
    {
        /// <summary>
        /// 登录上下文
        /// </summary>
        public UserContextDto UserContext { get; set; }

        /// <summary>
        /// 登录用户
        /// </summary>
        public UserOutDto User { get; set; }

        /// <summary>
        /// 根部门
        /// </summary>
        public OrganizationOutDto RootOrganization { get; set; }

        /// <summary>
        /// 全局设置
        /// </summary>
        public SettingsDto Settings { get; set; }

        /// <summary>
        /// 网站地址
        /// </summary>
        public string WebAddress { get; set; }
    }
}
