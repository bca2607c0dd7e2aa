using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// Minimal user reference carrying only identity and display fields, with no password or
    /// contact data.
    /// </summary>
    public class UserSimpleOutDto : BaseOutModelDto
    {
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string Account { get; set; }
        
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// （非数据库字段）
        /// 所属企业名称
        /// </summary>
        public string OrganizationName { get; set; }
    }
}
