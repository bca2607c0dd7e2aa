/*
 * Organization record with a nullable ParentId, an IdPath string, Name, NumericalOrder and a
 * Removed flag, beyond Id and DomainId.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class OrganizationOutDto : BaseOutModelDto
    {
        public Guid? ParentId { get; set; }
        public string IdPath { get; set; }
        public string Name { get; set; }
        public int NumericalOrder { get; set; }
        public bool Removed { get; set; }
    }
}
