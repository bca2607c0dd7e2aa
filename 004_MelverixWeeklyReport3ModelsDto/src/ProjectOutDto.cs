/*
 * Holds the same project fields as ProjectInDto plus DomainId, CreateTime, a Removed flag, and
 * OwnerUserName and StatusText strings beside the OwnerUserId and StatusId Guids.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class ProjectOutDto : BaseOutModelDto
    {
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public Guid? OwnerUserId { get; set; }
        public double? ContractPrice { get; set; }
        public Guid? StatusId { get; set; }
        public DateTime CreateTime { get; set; }
        public bool Removed { get; set; }
        public string OwnerUserName { get; set; }
        public string StatusText { get; set; }
    }
}
