/*
 * Spent time of one user, with the user's department and a per-task breakdown. SpentTime and the
 * Task entries are set separately, so nothing here keeps the total equal to the sum of the tasks.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>用户的工时信息，按项目分组</summary>
    public class UserSpentTimeGroupByProject
    {
        public UserSpentTimeGroupByProject()
        {
            // Task list starts empty, not null, so tasks can be added directly; because the setter
            // is public, a caller may still assign null.
            this.Task = new List<UserSpentTimeGroupByProject_Task>();
        }

        /// <summary>用户的Id</summary>
        public Guid UserId { set; get; }
        /// <summary>用户的名称</summary>
        public string UserName { set; get; }
        /// <summary>部门的Id</summary>
        public Guid OrganizationId { set; get; }
        /// <summary>部门的名称</summary>
        public string OrganizationName { set; get; }
        /// <summary>工时</summary>
        public float SpentTime { set; get; }

        /// <summary>任务列表</summary>
        public List<UserSpentTimeGroupByProject_Task> Task { set; get; }
    }

    /// <summary>用户的工时信息，按项目分组 - 任务</summary>
    public class UserSpentTimeGroupByProject_Task
    {
        /// <summary>任务的Id</summary>
        public Guid Id { set; get; }
        /// <summary>任务名称</summary>
        public string Name { set; get; }

        /// <summary>工时</summary>
        public float SpentTime { set; get; }
    }
}
