/*
 * Holds readiness and license state, registered as a singleton, and answers two health checks:
 * whether the database can be reached and what text describes the job service.
 */
using Melverix.WeeklyReport3.Models;

namespace Melverix.WeeklyReport3.Api
{
    public class ServerStatus
    {
        internal bool IsReady { get; set; } = true;
        public LicenseInfo LicenseInfo { get; set; }
        internal string StatusMessage { get; set; }
        internal bool IsLicensedPass { get; set; }
        internal string LoadLicensedResultMessage { get; set; }

        /// <summary>
        /// 数据库是否可连接
        /// </summary>
        public bool GetDatabaseStatus()
        {
            try
            {
                using var context = Entities.CreateContext();
                return context.Database.CanConnect();
            }
            catch
            {
                // Any failure, including one while creating the context, reports the database as
                // unreachable instead of throwing.
                return false;
            }
        }

        /// <summary>
        /// 后台作业服务状态
        /// </summary>
        public string GetJobServiceStatus()
        {
            // While IsReady is true a fixed text comes back; otherwise StatusMessage is returned,
            // which stays null until something sets it.
            return IsReady ? "有效" : StatusMessage;
        }
    }
}
