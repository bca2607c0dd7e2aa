using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 字典
    /// </summary>
    public class Dictionary : BaseModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        [Required, MaxLength(100)]
        public string Name { get; set; }
        /// <summary>
        /// 键
        /// </summary>
        [Required, MaxLength(50)]
        public string Key { get; set; }
        /// <summary>
        /// 字典项
        /// </summary>
        public virtual ICollection<DictionaryItem> DictionaryItem { get; set; }
    }
}
