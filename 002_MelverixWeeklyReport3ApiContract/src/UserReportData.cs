namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 用户报告数据（一个用户在一周内的花费时间）
    /// </summary>
    public class UserReportData
    {
        /// <summary>
        /// 总花费时间（小时）
        /// </summary>
        public float SpentTime { get { return this.ProjectSpentTime + this.TaskSpentTime; } }

        /// <summary>
        /// 项目花费时间（小时）
        /// </summary>
        public float ProjectSpentTime { get; set; }

        /// <summary>
        /// 任务花费时间（小时）
        /// </summary>
        public float TaskSpentTime { get; set; }
    }
}
