using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 用户
    /// </summary>
    public class User : BaseModel
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        [Required]
        public Guid OrganizationId { get; set; }
        /// <summary>
        /// 账号
        /// </summary>
        [Required, MaxLength(30)]
        public string Account { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [Required, MaxLength(50)]
        public string Password { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        [Required, MaxLength(50)]
        public string Name { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        [MaxLength(200)]
        public string Email { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        [MaxLength(11)]
        public string Cellphone { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Required]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 域管理员
        /// </summary>
        [Required]
        public bool DomainAdmin { get; set; }
        /// <summary>
        /// 已删除
        /// </summary>
        [Required]
        public bool Removed { get; set; }
        /// <summary>
        /// 机构
        /// </summary>
        public virtual Organization Organization { get; set; }
        /// <summary>
        /// 角色用户
        /// </summary>
        public virtual ICollection<RoleUser> RoleUser { get; set; }
        /// <summary>
        /// 周报
        /// </summary>
        public virtual ICollection<WeeklyReport> WeeklyReport { get; set; }
    }
}
