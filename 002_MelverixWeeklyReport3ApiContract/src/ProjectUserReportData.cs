using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>项目人员的统计数据</summary>
    public class ProjectUserReportData
    {
        /// <summary>用户工时统计 - 系统Id</summary>
        public Guid UserId { get; set; }
        /// <summary>用户工时统计 - 用户名</summary>
        public string UserName { get; set; }

        /// <summary>用户工时统计 - 部门Id</summary>
        public Guid OrganizationId { get; set; }
        /// <summary>用户工时统计 - 部门名称</summary>
        public string OrganizationName { get; set; }

        /// <summary>用户工时统计 - 用于项目的工时</summary>
        public float UserSpentTime_Project_SpentTime { get; set; }

        /// <summary>任务列表</summary>
        public List<ProjectUserReportData_ProjectTask> ProjectTask { set; get; }
    }

    /// <summary>项目- 人员统计数据-任务</summary>
    public class ProjectUserReportData_ProjectTask
    {
        /// <summary>项目-任务的Id</summary>
        public Guid Id { get; set; }
        /// <summary>项目-任务的名字</summary>
        public string Name { get; set; }
        /// <summary>项目-任务的工时</summary>
        public float SpentTime { get; set; }
    }
}
