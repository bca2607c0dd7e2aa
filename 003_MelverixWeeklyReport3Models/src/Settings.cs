using System.ComponentModel.DataAnnotations;

namespace Melverix.WeeklyReport3.Models
{
    /// <summary>
    /// 设置
    /// </summary>
    public class Settings : BaseModel
    {
        /// <summary>
        /// 周报提交条件
        /// </summary>
        [Required]
        public int WeeklyReportPostCondition { get; set; }
    }
}
