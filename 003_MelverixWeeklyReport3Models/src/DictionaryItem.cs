using System;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 字典项
    /// </summary>
    public class DictionaryItem : BaseModel
    {
        /// <summary>
        /// 字典Id
        /// </summary>
        [Required]
        public Guid DictionaryId { get; set; }
        /// <summary>
        /// 文本
        /// </summary>
        [Required, MaxLength(100)]
        public string Text { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        [Required]
        public int Value { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Required]
        public int NumericalOrder { get; set; }
        /// <summary>
        /// 字典
        /// </summary>
        public virtual Dictionary Dictionary { get; set; }
    }
}
