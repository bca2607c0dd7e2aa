/*
 * Adds only a Name string to the inherited Id.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class ProjectTypeInDto : BaseInModelDto
    {
        public string Name { get; set; }
    }
}
