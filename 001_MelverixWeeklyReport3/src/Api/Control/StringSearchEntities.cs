/*
 * Search conditions for user, role and task queries; each class carries only the DomainId that
 * limits a search to one domain.
 */
using System;

namespace Melverix.WeeklyReport3.Api.Control
{
    /// <summary>
    /// 用户查询条件
    /// </summary>
    public class UserStringSearchEntity
    {
        public Guid DomainId { get; set; }
    }

    /// <summary>
    /// 角色查询条件
    /// </summary>
    public class RoleStringSearchEntity
    {
        public Guid DomainId { get; set; }
    }

    /// <summary>
    /// 任务查询条件
    /// </summary>
    public class TaskStringSearchEntity
    {
        public Guid DomainId { get; set; }
    }
}
