using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// Full user profile returned to callers, with roles and creation time that the listing shape
    /// leaves out.
    /// </summary>
    public class UserOutDto : BaseOutModelDto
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
        /// Set when the user record is created.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 是否管理员
        /// </summary>
        public bool DomainAdmin { get; set; }

        /// <summary>
        /// 是否删除用户
        /// </summary>
        public bool Removed { get; set; }


        /// <summary>
        /// Roles attached to this user. The list may be null when roles were not loaded.
        /// </summary>
        public List<RoleOutDto> Role { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 所属企业名称
        /// </summary>
        public string OrganizationName { get; set; }
    }
}
