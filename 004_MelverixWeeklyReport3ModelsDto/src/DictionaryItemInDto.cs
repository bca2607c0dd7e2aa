/*
 * Input for a dictionary item: its dictionary, display text, numeric value and sort order.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// 字典项输入
    /// </summary>
    public class DictionaryItemInDto : BaseInModelDto
    {
        public Guid DictionaryId { get; set; }
        public string Text { get; set; }
        public int Value { get; set; }
        public int NumericalOrder { get; set; }
    }
}
