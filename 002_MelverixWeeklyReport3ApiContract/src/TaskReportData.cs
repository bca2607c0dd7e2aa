/*
 * Holds one task's total spent hours as a float.
 */
namespace Melverix.WeeklyReport3.ApiContract
{
    public class TaskReportData
    {
        /// <summary>统计：任务工时</summary>
        public float SpentTime { get; set; }
    }
}
