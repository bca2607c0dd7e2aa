/*
 * Base class giving its subclasses, RoleUserDto included, an Id and DomainId Guid.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class BaseOutModelDto
    {
        public Guid Id { get; set; }
        public Guid DomainId { get; set; }
    }
}
