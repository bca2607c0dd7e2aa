/*
 * Adds Name, SerialNumber and three nullable fields, OwnerUserId, a double ContractPrice and
 * StatusId, to the inherited Id.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class ProjectInDto:BaseInModelDto
    {
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public Guid? OwnerUserId { get; set; }
        public double? ContractPrice { get; set; }
        public Guid? StatusId { get; set; }
    }
}
