/*
 * Request body carrying one role Id and the user Ids to add to it.
 */
using System;

namespace Melverix.WeeklyReport3.ApiContract
{
    public class AddUserListToRoleArgs
    {
        public Guid RoleId { get; set; }
        public Guid[] UserIdArray { get; set; }
    }
}
