/*
 * Output for one project work item, with the input's keys but without Year and Month, plus the
 * project name, serial number and task name for display.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class WeeklyReportItem_ProjectOutDto : BaseOutModelDto
    {
        public Guid WeeklyReportId { get; set; }

        public Guid ProjectId { get; set; }

        public Guid ProjectTaskId { get; set; }

        public Guid? ProjectStatusId { get; set; }

        public string Content { get; set; }

        public DateTime? Date { get; set; }

        /// <summary>
        /// Nullable, so an unrecorded time stays distinct from zero.
        /// </summary>
        public float? SpentTime { get; set; }

        public int NumericalOrder { get; set; }

        public string ProjectName { get; set; }

        public string ProjectSerialNumber { get; set; }

        public string ProjectTaskName { get; set; }
    }
}
