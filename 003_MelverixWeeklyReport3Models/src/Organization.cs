/*
 * Maps one node of an organization tree, with a parent link, child list, users and weekly reports.
 * Children is loaded lazily through an injected ILazyLoader held in a private property, while the
 * other navigations are virtual. Objects built with the parameterless constructor have no loader.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 机构
    /// </summary>
    public class Organization : BaseModel
    {
        private ICollection<Organization> _children;

        private ILazyLoader _lazyLoader { get; set; }

        public Organization()
        {
        }

        /// <summary>
        /// EF Core can bind the ILazyLoader parameter when it materializes an organization from a
        /// query.
        /// </summary>
        public Organization(ILazyLoader lazyLoader)
        {
            _lazyLoader = lazyLoader;
        }

        /// <summary>
        /// 父Id
        /// </summary>
        public Guid? ParentId { get; set; }
        /// <summary>
        /// Id路径
        /// </summary>
        [Required]
        public string IdPath { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [Required, MaxLength(100)]
        public string Name { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Required]
        public int NumericalOrder { get; set; }
        /// <summary>
        /// 已删除
        /// </summary>
        [Required]
        public bool Removed { get; set; }
        /// <summary>
        /// 父
        /// </summary>
        public virtual Organization Parent { get; set; }
        /// <summary>
        /// 孩子
        /// </summary>
        public ICollection<Organization> Children
        {
            get
            {
                if (_children != null)
                {
                    return _children;
                }

                // With no cached list, the loader fills _children through the ref and returns it.
                // The navigation is matched by the calling member's name, so this property must
                // keep the name Children. Without a loader, the getter returns null.
                return _lazyLoader?.Load(this, ref _children);
            }
            set => _children = value;
        }
        /// <summary>
        /// 用户
        /// </summary>
        public virtual ICollection<User> User { get; set; }
        /// <summary>
        /// 周报
        /// </summary>
        public virtual ICollection<WeeklyReport> WeeklyReport { get; set; }
    }
}
