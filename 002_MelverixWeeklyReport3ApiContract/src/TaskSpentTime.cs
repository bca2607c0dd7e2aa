using System;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 任务耗时
    /// </summary>
    public class TaskSpentTime
    {
        /// <summary>
        /// 任务Id
        /// </summary>
        public Guid TaskId { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 任务耗时
        /// </summary>
        public float SpentTime { get; set; }
    }
}
