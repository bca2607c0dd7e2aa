/*
 * One week: its number in the year, its Monday and Sunday, and whether it is current.
 */
using System;

namespace Melverix.WeeklyReport3.Common
{
    /// <summary>
    /// 周
    /// </summary>
    public class Week
    {
        public int WeekOfYear { get; set; }
        public DateTime Monday { get; set; }
        public DateTime Sunday { get; set; }
        public bool CurrentWeek { get; set; }
    }
}
