/*
 * Completion for one week of a requested month: the week's dates and position, and who has or
 * hasn't reported.
 */
using System;
using System.Collections.Generic;
using Melverix.WeeklyReport3.Models.Dto;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 某周的周报完成情况
    /// </summary>
    public class UserWeeklyReportStatus
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int WeekOfYear { get; set; }
        public DateTime Monday { get; set; }
        public DateTime Sunday { get; set; }
        /// <summary>
        /// Copied from the Week it was built from.
        /// </summary>
        public bool CurrentWeek { get; set; }
        public List<UserSimpleOutDto> CompletedUserList { get; set; }
        public List<UserSimpleOutDto> UncompletedUserList { get; set; }
    }
}
