/*
 * Totals how much time one user spent on task items and on project items of their weekly reports,
 * optionally limited to a date range, and returns both totals in one result. The same filtered-sum
 * steps run once for each item kind.
 */
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using System;
using System.Linq;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        internal NormalResult<UserReportData> GetUserReport(ParametersContainer parameters)
        {
            // A missing user id ends the call with an error result, before any parsing or
            // querying.
            if (parameters.IsNullOrEmpty(AttributeNames.UserId))
                return new NormalResult<UserReportData>("用户Id不能为空。");
            var userId = parameters.GetGuidValue(AttributeNames.UserId);
            DateTime? startDate = null;
            if (!parameters.IsNullOrEmpty(AttributeNames.UserReportData_StartDate))
            {
                var value = parameters.GetValue(AttributeNames.UserReportData_StartDate);
                // DateTime.Parse throws on text it cannot read, so a malformed date raises an
                // exception instead of returning an error result.
                startDate = DateTime.Parse(value);
            }

            DateTime? endDate = null;
            if (!parameters.IsNullOrEmpty(AttributeNames.UserReportData_EndDate))
            {
                var value = parameters.GetValue(AttributeNames.UserReportData_EndDate);
                // The date text gets " 23:59:59" appended, so items dated later on the end day
                // still pass the inclusive upper bound.
                endDate = DateTime.Parse($"{value} 23:59:59");
            }

            var result = new UserReportData();
            {
                // Items without a recorded SpentTime are excluded, and only items on reports owned
                // by this user are kept.
                var dataList =
                    dbContext.WeeklyReportItem_Task
                        .AsNoTracking()
                        .Where(x => x.SpentTime != null && x.WeeklyReport.UserId == userId);

                if (startDate != null)
                    dataList = dataList.Where(x => x.Date >= startDate!.Value);
                if (endDate != null)
                    dataList = dataList.Where(x => x.Date <= endDate!.Value);
                // The date filters are added only when a bound was supplied, so a missing bound
                // leaves that side of the range open.
                result.TaskSpentTime = dataList.Sum(x => x.SpentTime).Value;
            }

            {
                var dataList =
                    dbContext.WeeklyReportItem_Project
                        .AsNoTracking()
                        .Where(x => x.SpentTime != null && x.WeeklyReport.UserId == userId);

                if (startDate != null)
                    dataList = dataList.Where(x => x.Date >= startDate!.Value);
                if (endDate != null)
                    dataList = dataList.Where(x => x.Date <= endDate!.Value);
                result.ProjectSpentTime = dataList.Sum(x => x.SpentTime).Value;
            }
            // The error message stays unset here, which marks the result as successful.
            return new NormalResult<UserReportData>
            {
                Data = result
            };
        }
    }
}
