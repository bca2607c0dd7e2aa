/*
 * Carries a weekly report sent in for saving: the header fields, the attachment list and the task
 * and project work items entered with it. Only AttachedFiles maps to a stored jsonb column; the
 * two work-item lists are not database fields and travel alongside the report.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class WeeklyReportInDto : BaseInModelDto
    {

        public Guid OrganizationId { get; set; }

        public Guid UserId { get; set; }

        public int WeekOfYear { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 对应PG数据库的jsonb
        /// </summary>
        public List<Melverix.WeeklyReport3.Models.Dto.WeeklyReportAttachedFilesItem> AttachedFiles { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 工作项——任务（Task）
        /// </summary>
        public List<WeeklyReportItem_TaskInDto> WeeklyReportItem_Task { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 工作项——项目（Project）
        /// </summary>
        public List<WeeklyReportItem_ProjectInDto> WeeklyReportItem_Project { get; set; }
    }
}
