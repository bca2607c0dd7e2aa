/*
 * Role record with a Name and a List of RoleAuthorizationDto keys, null unless assigned.
 */
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class RoleOutDto : BaseOutModelDto
    {
        public string Name { get; set; }
        public List<RoleAuthorizationDto> RoleAuthorization { get; set; }
    }
}
