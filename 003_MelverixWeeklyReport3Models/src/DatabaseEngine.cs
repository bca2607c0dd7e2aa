/*
 * Database engines the models can target.
 */
namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 数据库引擎
    /// </summary>
    public enum DatabaseEngine
    {
        SqlServer,
        MySql
    }
}
