using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 周报
    /// </summary>
    public class WeeklyReport : BaseModel
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        [Required]
        public Guid OrganizationId { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        [Required]
        public Guid UserId { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        [Required]
        public int Year { get; set; }
        /// <summary>
        /// 月份
        /// </summary>
        [Required]
        public int Month { get; set; }
        /// <summary>
        /// 第几周
        /// </summary>
        [Required]
        public int WeekOfYear { get; set; }
        /// <summary>
        /// 周一
        /// </summary>
        [Required]
        public DateTime Monday { get; set; }
        /// <summary>
        /// 周日信息
        /// </summary>
        [Required]
        public DateTime Sunday { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [MaxLength(2000)]
        public string Description { get; set; }
        /// <summary>
        /// 附带文件
        /// </summary>
        [MaxLength(1000)]
        public string AttachedFiles { get; set; }
        /// <summary>
        /// 任务花费时间
        /// </summary>
        public float? WeeklyReportItem_Task_SpentTime { get; set; }
        /// <summary>
        /// 项目花费时间
        /// </summary>
        public float? WeeklyReportItem_Project_SpentTime { get; set; }
        /// <summary>
        /// 机构
        /// </summary>
        public virtual Organization Organization { get; set; }
        /// <summary>
        /// 用户
        /// </summary>
        public virtual User User { get; set; }
        /// <summary>
        /// 周报项_任务
        /// </summary>
        public virtual ICollection<WeeklyReportItem_Task> WeeklyReportItem_Task { get; set; }
        /// <summary>
        /// 周报项_项目
        /// </summary>
        public virtual ICollection<WeeklyReportItem_Project> WeeklyReportItem_Project { get; set; }
    }
}
