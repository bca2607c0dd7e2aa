using System.Collections.Generic;
using Melverix.WeeklyReport3.Common;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>获取月份的周列表响应</summary>
    public class GetWeekListOfMonthResult
    {
        /// <summary>年</summary>
        public int Year { get; set; }
        /// <summary>月</summary>
        public int Month { get; set; }
        /// <summary>当前周</summary>
        public int CurrentWeekOfYear { get; set; }
        /// <summary>周列表</summary>
        public List<Week> WeekList { get; set; }

    }
}
