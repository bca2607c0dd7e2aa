/*
 * Adds a Name and a Key string to the inherited Id.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class DictionaryInDto: BaseInModelDto
    {
        public string Name { get; set; }
        public string Key { get; set; }
    }
}
