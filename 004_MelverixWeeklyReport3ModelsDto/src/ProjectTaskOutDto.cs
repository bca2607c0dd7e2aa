/*
 * Adds a non-nullable ProjectId, a Name and a Removed flag to Id and DomainId.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class ProjectTaskOutDto : BaseOutModelDto
    {
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
        public bool Removed { get; set; }
    }
}
