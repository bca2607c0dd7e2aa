/*
 * User fields on top of the inherited Id: a non-nullable OrganizationId, account credentials,
 * contact details, and DomainAdmin and Removed flags, both false by default.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class UserInDto : BaseInModelDto
    {
        public Guid OrganizationId { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Cellphone { get; set; }
        public bool DomainAdmin { get; set; }
        public bool Removed { get; set; }
    }
}
