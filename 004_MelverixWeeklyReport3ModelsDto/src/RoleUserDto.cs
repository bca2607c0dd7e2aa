/*
 * Pairs a RoleId with a UserId, besides the inherited Id and DomainId.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class RoleUserDto : BaseOutModelDto
    {
        public Guid RoleId { get; set; }
        public Guid UserId { get; set; }
    }
}
