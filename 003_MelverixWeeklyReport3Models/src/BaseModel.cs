using System;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// Base of every entity: a Guid key plus a required DomainId, so each row belongs to exactly
    /// one tenant domain.
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// Id
        /// </summary>
        [Key]
        public Guid Id { get; set; }
        /// <summary>
        /// 域Id
        /// </summary>
        [Required]
        public Guid DomainId { get; set; }
        /// <summary>
        /// 域
        /// </summary>
        public virtual Domain Domain { get; set; }
        /// <summary>
        /// 构造器
        /// </summary>
        public BaseModel()
        {
            // Keys are generated client-side at construction, so a new entity already has its Id
            // before it is saved.
            Id = Guid.NewGuid();
        }
    }
}
