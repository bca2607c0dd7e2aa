/*
 * Adds a nullable ParentId, a Name and a NumericalOrder to the inherited Id.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class OrganizationInDto : BaseInModelDto
    {
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public int NumericalOrder { get; set; }
    }
}
