/*
 * Holds the database engine as one static value that any code can read or set.
 */
using Melverix.WeeklyReport3.Models;

namespace Melverix.WeeklyReport3.Common
{
    /// <summary>
    /// 数据库设置，启动时设定
    /// </summary>
    public static class DatabaseSettings
    {
        public static DatabaseEngine DatabaseEngine { get; set; }
    }
}
