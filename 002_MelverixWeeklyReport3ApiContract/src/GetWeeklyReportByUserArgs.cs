using System;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 获取个人工作情况参数
    /// </summary>
    public class GetWeeklyReportByUserArgs
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// 年内第几周
        /// </summary>
        public int WeekOfYear { get; set; }
    }
}
