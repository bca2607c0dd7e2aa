/*
 * Extends DictionaryOutDto with a collection of DictionaryItemOutDto entries, null unless
 * assigned.
 */
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Models.Dto
{
    public class DictionaryWithItemOutDto : DictionaryOutDto
    {
        public virtual ICollection<DictionaryItemOutDto> DictionaryItem { get; set; }
    }
}
