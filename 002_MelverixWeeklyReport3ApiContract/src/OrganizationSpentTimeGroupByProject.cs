/*
 * Spent time of one department, broken down by task. The outer SpentTime is set independently of
 * the hours in the Task entries; no code here sums or checks them.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>实体对象--部门统计工时，按项目分组</summary>
    public class OrganizationSpentTimeGroupByProject
    {
        public OrganizationSpentTimeGroupByProject()
        {
            // Task list begins empty, so tasks can be appended straight away; a caller can still
            // assign null through the public setter.
            this.Task = new List<OrganizationSpentTimeGroupByProject_Task>();
        }

        /// <summary>部门的id</summary>
        public Guid OrganizationId { set; get; }
        /// <summary>部门的名称</summary>
        public string OrganizationName { set; get; }
        /// <summary>项目的工时</summary>
        public float SpentTime { set; get; }

        /// <summary>任务</summary>
        public List<OrganizationSpentTimeGroupByProject_Task> Task { set; get; }
    }

    /// <summary>实体对象--部门统计工时--任务</summary>
    public class OrganizationSpentTimeGroupByProject_Task
    {
        /// <summary>任务的Id</summary>
        public Guid Id { set; get; }
        /// <summary>任务的名称</summary>
        public string Name { set; get; }
        /// <summary>任务的工时</summary>
        public float SpentTime { set; get; }
    }
}
