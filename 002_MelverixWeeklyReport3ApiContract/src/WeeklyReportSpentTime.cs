/*
 * Shapes for time-spent reports: one report's time split by task and by project, a user's reports
 * gathered week by week, and monthly totals. They only carry data and perform no calculation.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 一份周报的耗时
    /// </summary>
    public class WeeklyReportSpentTime
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Marks which week the report belongs to.
        /// </summary>
        public DateTime Monday { get; set; }
        /// <summary>
        /// 本周项目总耗时
        /// </summary>
        public float? WeeklyReportItem_Project_SpentTime { get; set; }
        /// <summary>
        /// Per-task entries, each with its own hours and content text.
        /// </summary>
        public List<WeeklyReportSpentTime_Task> WeeklyReportSpentTime_Task { get; set; }
        public List<WeeklyReportSpentTime_Project> WeeklyReportSpentTime_Project { get; set; }
    }

    /// <summary>
    /// 任务耗时
    /// </summary>
    public class WeeklyReportSpentTime_Task
    {
        public Guid TaskId { get; set; }
        public string TaskName { get; set; }
        /// <summary>
        /// Plain float, unlike the nullable project total on the report.
        /// </summary>
        public float SpentTime { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 项目耗时
    /// </summary>
    public class WeeklyReportSpentTime_Project
    {
        public Guid ProjectId { get; set; }
        public string ProjectName { get; set; }
        public float SpentTime { get; set; }
    }

    /// <summary>
    /// 按用户分组的各周耗时
    /// </summary>
    public class WeeklyReportSpentTimeGroupByUserAndWeek
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// One entry per week of this user.
        /// </summary>
        public List<WeeklyReportSpentTime> WeeklyReportSpentTime { get; set; }
    }

    /// <summary>
    /// 月度耗时
    /// </summary>
    public class MonthlySpentTime
    {
        public int Year { get; set; }
        public int Month { get; set; }
        /// <summary>
        /// Total for the month named by Year and Month.
        /// </summary>
        public float SpentTime { get; set; }
    }
}
