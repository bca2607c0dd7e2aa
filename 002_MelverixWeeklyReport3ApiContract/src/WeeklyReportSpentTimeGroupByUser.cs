using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 周报任务耗时（按用户做了分组）
    /// </summary>
    public class WeeklyReportSpentTimeGroupByUser
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 任务耗时
        /// </summary>
        public List<WeeklyReportSpentTime_Task> WeeklyReportSpentTime_Task { get; set; }

        /// <summary>
        /// 项目耗时
        /// </summary>
        public List<WeeklyReportSpentTime_Project> WeeklyReportSpentTime_Project { get; set; }

        /// <summary>
        /// 周报任务总耗时
        /// </summary>
        public float TotalTaskSpentTime { get; set; }

        /// <summary>
        /// 周报项目总耗时
        /// </summary>
        public float TotalProjectTime { get; set; }

        /// <summary>
        /// 周报总耗时
        /// </summary>
        public float TotalSpentTime { get; set; }

        /// <summary>
        /// 项目占比(百分比)（项目总工时/实际总工时）
        /// </summary>
        public float ProjectSpentTimePrecent { get; set; }

        /// <summary>
        /// 加班占比(百分比)（（实际总工时-标准总工时）/标准总工时）
        /// </summary>
        public float OverWorkTimePrecent { get; set; }
    }

    /// <summary>
    /// 日报按天汇总
    /// </summary>
    public class DailyWeeklyReportItem_TaskSpentTime
    {
        /// <summary>
        /// Starts WeeklyReportSpentTime_Task as an empty list, so a day with no task entries gives
        /// an empty list rather than null and callers can add items at once. A payload can still
        /// set it to null. The sibling lists in WeeklyReportSpentTimeGroupByUser and
        /// DailyTaskSpentTime in DailyWeeklyReportSpentTimeListGroupByUserAndTaskType get no such
        /// start and stay null until assigned, so code reading those must check for null. Nothing
        /// in this type keeps Date unique across the items of one list, so two items with the same
        /// date can both be present.
        /// </summary>
        public DailyWeeklyReportItem_TaskSpentTime()
        {
            this.WeeklyReportSpentTime_Task = new List<WeeklyReportSpentTime_Task>();
        }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 周报任务耗时
        /// </summary>
        public List<WeeklyReportSpentTime_Task> WeeklyReportSpentTime_Task { get; set; }
    }

    /// <summary>
    /// 用人员--任务类型分类的工时列表
    /// </summary>
    public class DailyWeeklyReportSpentTimeListGroupByUserAndTaskType
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string OrganizationName { get; set; }

        /// <summary>
        /// 日报任务耗时
        /// </summary>
        public List<DailyWeeklyReportItem_TaskSpentTime> DailyTaskSpentTime { get; set; }
    }
}
