/*
 * Holds one task line of a weekly report as plain settable properties, with no validation or
 * behaviour of its own.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class WeeklyReportItem_TaskInDto
    {
        public Guid Id { get; set; }

        public Guid WeeklyReportId { get; set; }

        public Guid TaskId { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Nullable, like SpentTime, so a line may carry no date.
        /// </summary>
        public DateTime? Date { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public float? SpentTime { get; set; }

        public int NumericalOrder { get; set; }
    }
}
