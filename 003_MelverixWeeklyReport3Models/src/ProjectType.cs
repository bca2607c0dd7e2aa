using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 项目类型
    /// </summary>
    public class ProjectType : BaseModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        [Required, MaxLength(200)]
        public string Name { get; set; }
        /// <summary>
        /// 状态组Id（字典表Id）
        /// </summary>
        [Required]
        public Guid StatusDictionaryId { get; set; }
        /// <summary>
        /// 默认状态（字典项Id）
        /// </summary>
        public Guid? DefaultStatusDictionaryItemId { get; set; }
        /// <summary>
        /// 最终状态值（字典项状态值）
        /// </summary>
        public int? FinalStatusDictionaryItemValue { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public virtual IEnumerable<Project> Project { get; set; }
    }
}
