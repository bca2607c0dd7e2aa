using System;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 用户任务耗时
    /// </summary>
    public class UserSpentTimeGroupByTask
    {
        /// <summary>
        /// 日报系统中的用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string OrganizationName { get; set; }

        /// <summary>
        /// 耗时（单位:小时）
        /// </summary>
        public float SpentTime { get; set; }
    }
}
