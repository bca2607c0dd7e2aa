/*
 * Row shape for the weekly report list grid: the ids, the year, month, week and Monday-to-Sunday
 * span the report covers, and the organization and user names shown beside them.
 */
using System;

namespace Melverix.WeeklyReport3.Models.Dto
{
    /// <summary>
    /// （datagrid-列表）显示周报的字段
    /// </summary>
    public class WeeklyReportInListDto
    {
        public Guid Id { get; set; }

        public Guid OrganizationId { get; set; }

        public Guid UserId { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public int WeekOfYear { get; set; }

        public DateTime Monday { get; set; }

        public DateTime Sunday { get; set; }


        public System.String OrganizationName;
        public System.String UserName;

    }

}
