/*
 * Same shape as the per-project monthly report but keyed by task: a task with its total hours and
 * one entry per year and month. SpentTime is stored, not computed from MonthList.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>每月统计工时，按任务分组</summary>
    public class MonthlySpentTimeGroupByTask
    {
        public MonthlySpentTimeGroupByTask()
        {
            // An empty, non-null list on construction lets callers add months without a null
            // check.
            this.MonthList = new List<MonthlySpentTimeGroupByTask_Month>();
        }

        /// <summary>任务的Id</summary>
        public Guid TaskId { set; get; }
        /// <summary>任务的名称</summary>
        public string TaskName { set; get; }
        /// <summary>任务总工时</summary>
        public float SpentTime { set; get; }

        /// <summary>每月</summary>
        public List<MonthlySpentTimeGroupByTask_Month> MonthList { set; get; }
    }

    /// <summary>每月统计工时，按任务分组，年月</summary>
    public class MonthlySpentTimeGroupByTask_Month
    {
        /// <summary>年</summary>
        public int Year { set; get; }
        /// <summary>月</summary>
        public int Month { set; get; }
        /// <summary>工时</summary>
        public float SpentTime { set; get; }
    }
}
