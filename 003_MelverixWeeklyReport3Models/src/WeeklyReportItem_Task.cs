using System;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 周报项_任务
    /// </summary>
    public class WeeklyReportItem_Task : BaseModel
    {
        /// <summary>
        /// 任务Id参数名
        /// </summary>
        public const string pn_TaskId = "TaskId";
        /// <summary>
        /// 周报Id
        /// </summary>
        [Required]
        public Guid WeeklyReportId { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        [Required]
        public Guid TaskId { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 日期（日期用于统计）
        /// </summary>
        [Required]
        public DateTime? Date { get; set; }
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
        /// 花费的时间
        /// </summary>
        public float? SpentTime { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Required]
        public int NumericalOrder { get; set; }
        /// <summary>
        /// 周报
        /// </summary>
        public virtual WeeklyReport WeeklyReport { get; set; }
        /// <summary>
        /// 任务
        /// </summary>
        public virtual Task Task { get; set; }
    }
}
