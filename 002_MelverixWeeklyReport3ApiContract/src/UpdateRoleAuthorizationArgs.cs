/*
 * Request to update one role's authorizations: a role Id and its authorization DTOs.
 */
using Melverix.WeeklyReport3.Models.Dto;
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    public class UpdateRoleAuthorizationArgs
    {
        public Guid RoleId { get; set; }
        public List<RoleAuthorizationDto> RoleAuthorization { get; set; }

    }
}
