/*
 * Adds a non-nullable ProjectId Guid and a Name to the inherited Id.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class ProjectTaskInDto : BaseInModelDto
    {
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
    }
}
