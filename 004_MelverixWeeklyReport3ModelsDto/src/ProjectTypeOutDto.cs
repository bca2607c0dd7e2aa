/*
 * Adds only a Name string to the inherited Id and DomainId.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class ProjectTypeOutDto : BaseOutModelDto
    {
        public string Name { get; set; }
    }
}
