using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 项目任务
    /// </summary>
    public class ProjectTask : BaseModel
    {
        /// <summary>
        /// 项目Id
        /// </summary>
        [Required]
        public Guid ProjectId { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        [Required]
        public Guid TaskId { get; set; }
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
        /// 项目
        /// </summary>
        public virtual Project Project { get; set; }
        /// <summary>
        /// 周报项_项目
        /// </summary>
        public virtual ICollection<WeeklyReportItem_Project> WeeklyReportItem_Project { get; set; }
    }
}
