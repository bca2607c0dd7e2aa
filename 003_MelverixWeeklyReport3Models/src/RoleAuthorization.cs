using System;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 角色授权
    /// </summary>
    public class RoleAuthorization : BaseModel
    {
        /// <summary>
        /// 角色Id
        /// </summary>
        [Required]
        public Guid RoleId { get; set; }
        /// <summary>
        /// 授权key
        /// </summary>
        [MaxLength(100)]
        public string AuthorizationKey { get; set; }
        /// <summary>
        /// 角色
        /// </summary>
        public virtual Role Role { get; set; }
    }
}
