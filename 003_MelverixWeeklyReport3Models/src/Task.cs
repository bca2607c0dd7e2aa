using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 任务
    /// </summary>
    public class Task : BaseModel
    {
        /// <summary>
        /// 创建用户Id
        /// </summary>
        [Required]
        public Guid CreateUserId { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Required]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [Required, MaxLength(200)]
        public string Name { get; set; }
        /// <summary>
        /// 已删除
        /// </summary>
        [Required]
        public bool Removed { get; set; }
        /// <summary>
        /// 周报项_任务
        /// </summary>
        public virtual ICollection<WeeklyReportItem_Task> WeeklyReportItem_Task { get; set; }
    }
}
