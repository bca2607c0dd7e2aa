/*
 * Project spent-time summary: a project's total hours plus a per-task breakdown in TaskList. The
 * total is a plain stored value, not derived from the task entries.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>统计：项目工时</summary>
    public class ProjectSpentTime
    {
        public ProjectSpentTime()
        {
            // Initialized empty so tasks can be added without a null check.
            this.TaskList = new List<ProjectSpentTime_Task>();
        }

        /// <summary>项目Id</summary>
        public Guid ProjectId { get; set; }
        /// <summary>项目名称</summary>
        public string ProjectName { get; set; }
        
        /// <summary>统计：项目工时</summary>
        public float SpentTime { get; set; }

        /// <summary>
        /// Per-task hours for this project.
        /// </summary>
        public List<ProjectSpentTime_Task> TaskList { get; set; }
    }
    
    /// <summary>统计：项目工时-任务</summary>
    public class ProjectSpentTime_Task
    {
        /// <summary>任务Id</summary>
        public Guid TaskId { get; set; }
        /// <summary>任务名称</summary>
        public string TaskName { get; set; }

        /// <summary>任务工时</summary>
        public float SpentTime { get; set; }
    }
}
