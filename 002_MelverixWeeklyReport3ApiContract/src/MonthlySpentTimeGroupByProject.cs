/*
 * Monthly spent-time report for one project: a project header with its total hours and one entry
 * per year and month. The types only hold data; nothing ties SpentTime to the sum of the MonthList
 * entries, so whoever fills them must keep the two consistent.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>每月统计工时，按项目分组</summary>
    public class MonthlySpentTimeGroupByProject
    {
        public MonthlySpentTimeGroupByProject()
        {
            // New instances start with an empty list, so months can be added directly.
            this.MonthList = new List<MonthlySpentTimeGroupByProject_Month>();
        }

        /// <summary>项目的Id</summary>
        public Guid ProjectId { set; get; }
        /// <summary>项目的名称</summary>
        public string ProjectName { set; get; }
        /// <summary>项目的编号</summary>
        public string ProjectSerialNumber { set; get; }
        /// <summary>项目总工时</summary>
        public float SpentTime { set; get; }

        /// <summary>每月</summary>
        public List<MonthlySpentTimeGroupByProject_Month> MonthList { set; get; }
    }

    /// <summary>每月统计工时，按项目分组，年月</summary>
    public class MonthlySpentTimeGroupByProject_Month
    {
        /// <summary>年</summary>
        public int Year { set; get; }
        /// <summary>月</summary>
        public int Month { set; get; }
        /// <summary>工时</summary>
        public float SpentTime { set; get; }
    }
}
