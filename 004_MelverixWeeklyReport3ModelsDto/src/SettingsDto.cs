/*
 * Standalone holder for one int setting, WeeklyReportPostCondition, with no base class.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class SettingsDto
    {
        public int WeeklyReportPostCondition { get; set; }
    }
}
