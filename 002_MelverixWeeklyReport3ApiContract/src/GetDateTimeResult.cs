/*
 * Plain response carrying the current time and date markers derived from it; nothing here computes
 * them, so the values are whatever the caller set.
 */
using System;
using Melverix.WeeklyReport3.Common;

namespace Melverix.WeeklyReport3.ApiContract
{
    public class GetDateTimeResult
    {
        /// <summary>当前时间</summary>
        public DateTime Now { get; set; }
        /// <summary>当前周</summary>
        public int CurrentWeekOfYear { get; set; }
        /// <summary>当前月的第一天</summary>
        public DateTime CurrentMonthFirstDay { get; set; }
        /// <summary>当前月的最后一天</summary>
        public DateTime CurrentMonthLastDay { get; set; }        
        /// <summary>当前月的往前推6个月的第一天</summary>
        public DateTime PreviousSixMonthFirstDay { get; set; }
    }
}
