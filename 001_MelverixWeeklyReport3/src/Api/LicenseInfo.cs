/*
 * Carries a license's file version and customer ID and name; the constructor sets Version to 1, so
 * an object whose Version is never assigned reports 1.
 */
using System;

namespace Melverix.WeeklyReport3.Api
{
    public class LicenseInfo
    {
        /// <summary>
        /// 无权限证书文件版本号
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public string CustomerId { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }
        public LicenseInfo()
        {
            this.Version = 1;
        }
    }
}
