/*
 * Tree node form of OrganizationOutDto, adding a Lable string and a self-typed Children
 * collection, null unless assigned.
 */
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class OrganizationTreeNodeDto : OrganizationOutDto
    {
        public string Lable { get; set; }
        public virtual ICollection<OrganizationTreeNodeDto> Children { get; set; }
    }
}
