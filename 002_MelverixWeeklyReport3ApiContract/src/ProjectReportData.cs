/*
 * Holds one project's total spent hours as a float.
 */
namespace Melverix.WeeklyReport3.ApiContract
{
    public class ProjectReportData
    {
        /// <summary>统计：项目工时</summary>
        public float SpentTime { get; set; }
    }
}
