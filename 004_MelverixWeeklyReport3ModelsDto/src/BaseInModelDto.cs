/*
 * Base class holding only a Guid Id, inherited by every In DTO shown.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class BaseInModelDto
    {
        public Guid Id { get; set; }
    }
}
