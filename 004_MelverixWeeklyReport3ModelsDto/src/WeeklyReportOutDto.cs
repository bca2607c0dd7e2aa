/*
 * Returns one weekly report with its Monday and Sunday bounds, attached files, task and project
 * lines, and two spent-time values, extending BaseOutModelDto.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class WeeklyReportOutDto : BaseOutModelDto
    {
        public Guid OrganizationId { get; set; }

        public Guid UserId { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public int WeekOfYear { get; set; }

        public DateTime Monday { get; set; }

        public DateTime Sunday { get; set; }

        public string Description { get; set; }

        public List<WeeklyReportAttachedFilesItem> AttachedFiles { get; set; }

        /// <summary>
        /// Nullable and set on its own; nothing here ties it to the SpentTime values in the lists
        /// below.
        /// </summary>
        public float? WeeklyReportItem_Task_SpentTime { get; set; }

        public float? WeeklyReportItem_Project_SpentTime { get; set; }

        public List<WeeklyReportItem_TaskOutDto> WeeklyReportItem_Task { get; set; }

        public List<WeeklyReportItem_ProjectOutDto> WeeklyReportItem_Project { get; set; }

        /// <summary>
        /// These are public fields, not properties, and System.Text.Json by default ignores fields.
        /// </summary>
        public string OrganizationName;
        public string UserName;
    }
}
