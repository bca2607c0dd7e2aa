/*
 * Returns one task line of a weekly report, extending BaseOutModelDto and adding TaskName beside
 * the task's Guid.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class WeeklyReportItem_TaskOutDto : BaseOutModelDto
    {
        public Guid WeeklyReportId { get; set; }

        public Guid TaskId { get; set; }

        public string Content { get; set; }

        public DateTime? Date { get; set; }

        public float? SpentTime { get; set; }

        public int NumericalOrder { get; set; }

        /// <summary>
        /// Has no counterpart in WeeklyReportItem_TaskInDto.
        /// </summary>
        public string TaskName { get; set; }
    }
}
