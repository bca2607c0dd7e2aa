/*
 * Standalone property bag, derived from neither base class, carrying account credentials, contact
 * fields, a root organization name and a ValidationCode.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class CreateDomainArgs
    {
        /// <summary>
        /// Nullable, unlike the Id fields of the base classes.
        /// </summary>
        public Guid? DomainId { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Cellphone { get; set; }
        public string RootOrganizationName { get; set; }
        public string ValidationCode { get; set; }
    }
}
