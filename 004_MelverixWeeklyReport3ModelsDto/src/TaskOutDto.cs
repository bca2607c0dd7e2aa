/*
 * Adds a Name, a CreateTime and a Removed flag to Id and DomainId.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class TaskOutDto : BaseOutModelDto
    {
        public string Name { get; set; }
        public DateTime CreateTime { get; set; }
        public bool Removed { get; set; }
    }
}
