using System;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>实体对象--部门统计工时，按任务分组</summary>
    public class OrganizationSpentTimeGroupByTask
    {
        /// <summary>部门的id</summary>
        public Guid OrganizationId { set; get; }
        /// <summary>部门的名称</summary>
        public string OrganizationName { set; get; }
        /// <summary>任务的工时</summary>
        public float SpentTime { set; get; }
    }
}
