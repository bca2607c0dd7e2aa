/*
 * Standalone holder for one AuthorizationKey string; RoleOutDto keeps a list of these.
 */
namespace Melverix.WeeklyReport3.Models.Dto
{
    public class RoleAuthorizationDto
    {
        public string AuthorizationKey { get; set; }
    }
}
