/*
 * String constants for parameter names, so senders and readers of a ParametersContainer use the
 * same keys.
 */
namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 参数名
    /// </summary>
    public static class AttributeNames
    {
        public const string UserId = "userId";
        public const string UserReportData_StartDate = "startDate";
        public const string UserReportData_EndDate = "endDate";
    }

    /// <summary>
    /// 界面参数名
    /// </summary>
    public static class UIConfig
    {
        /// <summary>
        /// Same key that GetUserList requires before it will query users.
        /// </summary>
        public const string pn_DomainId = "domainId";
    }
}
