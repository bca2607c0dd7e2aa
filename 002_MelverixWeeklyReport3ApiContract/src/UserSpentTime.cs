using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 用户花费时间
    /// </summary>
    public class UserSpentTime
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 用户名称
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
        /// 开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 任务耗时
        /// </summary>
        public float UserSpentTime_Task_SpentTime { get; set; }

        /// <summary>
        /// 项目耗时
        /// </summary>
        public float UserSpentTime_Project_SpentTime { get; set; }

        // 为了方便客户端编写，将项目和任务分成两部分

        /// <summary>
        /// 任务耗时
        /// </summary>
        public List<UserSpentTime_Task> UserSpentTime_Task { get; set; }

        /// <summary>
        /// 项目耗时
        /// </summary>
        public List<UserSpentTime_Project> UserSpentTime_Project { get; set; }

        /// <summary>
        /// 总工时（总计）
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
    /// 用户任务耗时
    /// </summary>
    public class UserSpentTime_Task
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
        /// 耗时
        /// </summary>
        public float SpentTime { get; set; }
    }

    /// <summary>
    /// 用户项目任务耗时
    /// </summary>
    public class UserSpentTime_Project
    {
        /// <summary>
        /// 项目Id
        /// </summary>
        public Guid ProjectId { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 耗时
        /// </summary>
        public float SpentTime { get; set; }
    }

    /// <summary>
    /// 用户花费时间（简单类型，主要用于统计）
    /// </summary>
    public class UserSpentTime_Simple
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 用户名称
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
        /// 花费时间
        /// </summary>
        public float SpentTime { get; set; }
    }
}
