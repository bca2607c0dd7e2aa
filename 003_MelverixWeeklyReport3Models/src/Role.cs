using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 角色
    /// </summary>
    public class Role : BaseModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        [Required, MaxLength(100)]
        public string Name { get; set; }
        /// <summary>
        /// 角色授权
        /// </summary>
        public virtual ICollection<RoleAuthorization> RoleAuthorization { get; set; }
        /// <summary>
        /// 角色用户
        /// </summary>
        public virtual ICollection<RoleUser> RoleUser { get; set; }
    }
}
