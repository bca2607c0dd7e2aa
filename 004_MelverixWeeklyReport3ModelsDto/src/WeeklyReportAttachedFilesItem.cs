/*
 * Name and link of one report attachment, kept in a jsonb list.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// 存储在PG的jsonb类型
    /// </summary>
    public class WeeklyReportAttachedFilesItem
    {

        public string Name { get; set; }
        public string Url { get; set; }
    }
}
