using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// A user row as shown in a listing. It carries the organization's name next to its id so a
    /// list can show it without a second lookup.
    /// </summary>
    public class UserInListDto : BaseOutModelDto
    {
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string Cellphone { get; set; }

        /// <summary>
        /// 是否管理员
        /// </summary>
        public bool DomainAdmin { get; set; }

        /// <summary>
        /// 是否删除用户
        /// </summary>
        public bool Removed { get; set; }

        /// <summary>
        /// Filled in from the organization, not stored on the user row.
        /// </summary>
        public string OrganizationName { get; set; }
    }

}
