/*
 * Adds only a Name string to the inherited Id.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class TaskInDto : BaseInModelDto
    {
        public string Name { get; set; }
    }
}
