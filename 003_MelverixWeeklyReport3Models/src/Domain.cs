using System;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 域
    /// </summary>
    public class Domain
    {
        /// <summary>
        /// Id
        /// </summary>
        [Key]
        public Guid Id { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        [MaxLength(50)]
        public string ContactPerson { get; set; }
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
    }
}
