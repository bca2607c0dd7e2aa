using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 项目
    /// </summary>
    public class Project : BaseModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        [Required, MaxLength(200)]
        public string Name { get; set; }
        /// <summary>
        /// 项目类型Id
        /// </summary>
        public Guid? ProjectTypeId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Required, MaxLength(50)]
        public string SerialNumber { get; set; }
        /// <summary>
        /// 负责人用户Id
        /// </summary>
        public Guid? OwnerUserId { get; set; }
        /// <summary>
        /// 合同价格
        /// </summary>
        public double? ContractPrice { get; set; }
        /// <summary>
        /// 状态Id（字典项Id）
        /// </summary>
        public Guid? StatusId { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Required]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 已删除
        /// </summary>
        [Required]
        public bool Removed { get; set; }
        /// <summary>
        /// 负责人用户
        /// </summary>
        public virtual User OwnerUser { get; set; }
        /// <summary>
        /// 项目类型
        /// </summary>
        public virtual ProjectType ProjectType { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public virtual DictionaryItem Status { get; set; }
        /// <summary>
        /// 项目任务
        /// </summary>
        public virtual ICollection<ProjectTask> ProjectTask { get; set; }
        /// <summary>
        /// 周报项_项目
        /// </summary>
        public virtual ICollection<WeeklyReportItem_Project> WeeklyReportItem_Project { get; set; }
    }
}
