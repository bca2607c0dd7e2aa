/*
 * Adds only a Name string to the inherited Id.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class RoleBaseInfoInDto : BaseInModelDto
    {
        public string Name { get; set; }
    }
}
