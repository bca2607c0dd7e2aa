/*
 * Standalone record with its own Guid Id, contact details and a CreateTime, deriving from neither
 * base class.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class DomainDto
    {
        public Guid Id { get; set; }
        public string ContactPerson { get; set; }
        public string Email { get; set; }
        public string Cellphone { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
