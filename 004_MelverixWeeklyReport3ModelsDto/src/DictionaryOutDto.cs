/*
 * Adds Name and Key strings to the inherited Id and DomainId.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class DictionaryOutDto : BaseOutModelDto
    {
        public string Name { get; set; }
        public string Key { get; set; }
    }
}
