/*
 * Input for one project work item of a weekly report, tied by WeeklyReportId to its report and to
 * a project and a project task.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class WeeklyReportItem_ProjectInDto : BaseInModelDto
    {
        public Guid WeeklyReportId { get; set; }

        public Guid ProjectId { get; set; }

        public Guid ProjectTaskId { get; set; }

        public Guid? ProjectStatusId { get; set; }

        public string Content { get; set; }

        public DateTime? Date { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public float? SpentTime { get; set; }

        public int NumericalOrder { get; set; }
    }
}
