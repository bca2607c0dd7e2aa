using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// 存储概要并按日期分组的周报的工作项
    /// </summary>
    public class WeeklyReportGroupByDate_WeeklyReportItem
    {
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 工作项——任务（Task）
        /// </summary>
        public List<WeeklyReportItem_TaskOutDto> WeeklyReportItem_Task { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 工作项——项目（Project）
        /// </summary>
        public List<WeeklyReportItem_ProjectOutDto> WeeklyReportItem_Project { get; set; }
    }
}
