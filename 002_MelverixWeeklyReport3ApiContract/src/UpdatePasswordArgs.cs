using System;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 修改密码参数
    /// </summary>
    public class UpdatePasswordArgs
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 旧密码
        /// </summary>
        public string OldPassword { get; set; }

        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword { get; set; }
    }
}
