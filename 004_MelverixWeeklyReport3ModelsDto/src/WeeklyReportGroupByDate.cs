/*
 * Holds one weekly report for display, with the organization and user names carried beside their
 * ids, and its task and project work items regrouped per date through
 * WeeklyReportGroupByDate_WeeklyReportItem. The spent-time totals and the grouped list are not
 * database fields, so they are filled in code rather than read straight from the report row.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// 存储概要并按日期分组的周报
    /// </summary>
    public class WeeklyReportGroupByDate
    {
        public Guid Id { get; set; }

        public Guid OrganizationId { get; set; }

        /// <summary>
        /// Display name matching OrganizationId, declared as a public field rather than a property,
        /// as is UserName.
        /// </summary>
        public System.String OrganizationName;

        public Guid UserId { get; set; }

        public System.String UserName;

        public int Year { get; set; }

        public int Month { get; set; }

        public int WeekOfYear { get; set; }

        /// <summary>
        /// Monday and Sunday bound the week named by Year and WeekOfYear.
        /// </summary>
        public DateTime Monday { get; set; }

        public DateTime Sunday { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 对应PG数据库的jsonb
        /// </summary>
        public List<Melverix.WeeklyReport3.Models.Dto.WeeklyReportAttachedFilesItem> AttachedFiles { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 工作项——任务（Task）的总耗时
        /// </summary>
        public float? WeeklyReportItem_Task_SpentTime { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 工作项——项目（Project）的总耗时
        /// </summary>
        public float? WeeklyReportItem_Project_SpentTime { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 按日期归类的周报工作项
        /// </summary>
        public List<WeeklyReportGroupByDate_WeeklyReportItem> WeeklyReportItemGroup { get; set; }

    }
}
