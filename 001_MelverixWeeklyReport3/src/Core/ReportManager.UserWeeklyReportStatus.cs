/*
 * Splits users, week by week for a requested month, into those who filed a weekly report and those
 * who did not. Users come from the user manager, and the month's weeks become empty status items.
 * A no-tracking report query, narrowed by year, week numbers and optional organization filters,
 * gives user and week pairs. Each item joins the user list to its week's pairs and maps both
 * groups to simple user DTOs.
 */
using Melverix.WeeklyReport3.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Melverix.WeeklyReport3.ApiContract;
using AutoMapper;
using Melverix.WeeklyReport3.Models.Dto;
using Melverix.WeeklyReport3.Common;
using Microsoft.EntityFrameworkCore;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        internal NormalResult<List<UserWeeklyReportStatus>> GetUserWeeklyReportStatuses(ParametersContainer parameters)
        {
            #region 用户数据
            // Both year and month are required, and a missing year gets its own message first.
            if (parameters.IsNullOrEmpty("year"))
            {
                return new NormalResult<List<UserWeeklyReportStatus>>("请指定查询年份");
            }

            if(parameters.IsNullOrEmpty("year") || parameters.IsNullOrEmpty("month"))
            {
                return new NormalResult<List<UserWeeklyReportStatus>>("请指定年和月！");
            }

            var userArgs = new GetListDataArgs();
            // Only the first page of at most 1000 users is read, so a user beyond it appears in
            // neither list.
            userArgs.PagingInfo.CurrentPage = 1;
            userArgs.PagingInfo.PageSize = 1000;
            userArgs.Parameters = parameters;

            var getUserResult = userManager.GetUserList(userArgs);

            if (!getUserResult.Successful)
            {
                return new NormalResult<List<UserWeeklyReportStatus>>(getUserResult.Message);
            }
            var userList = getUserResult.Data.Data;
            #endregion

            #region 生成匹配数据列表

            int year = parameters.GetIntValue("year");
            int month = parameters.GetIntValue("month");
            var weekList = DateTimeHelper.GetWeekListOfMonth(year, month);

            // If the month spans weeks 14 to 18, this array is [14,15,16,17,18] and result gets
            // five items.
            var weekOfYearList = weekList.Select(a => a.WeekOfYear).ToArray();

            var result = new List<UserWeeklyReportStatus>();
            foreach (var weekItem in weekList)
            {
                var statusItem = new UserWeeklyReportStatus();
                statusItem.Year = year;
                statusItem.Month = month;
                statusItem.WeekOfYear = weekItem.WeekOfYear;
                statusItem.Monday = weekItem.Monday;
                statusItem.Sunday = weekItem.Sunday;
                statusItem.CurrentWeek = weekItem.CurrentWeek;
                result.Add(statusItem);
            }

            #endregion

            var reports = dbContext.WeeklyReport.Where(a => a.Year == year && weekOfYearList.Contains(a.WeekOfYear)).AsNoTracking();

            if (!parameters.IsNullOrEmpty("organizationId"))
            {
                Guid? organizationId = parameters.GetGuidValue("organizationId");
                reports = reports.Where(a => a.User.OrganizationId == organizationId);
            }

            if (!parameters.IsNullOrEmpty("organizationChildren"))
            {
                string organizationId = parameters.GetValue("organizationChildren");
                // Matches reports whose user's organization IdPath contains the given id as a
                // substring, which reaches child organizations.
                reports = reports.Where(a => a.User.Organization.IdPath.Contains(organizationId));
            }

            // This is still a deferred query, so the loop below runs it once per week.
            var reportKeyList = reports.Select(a => new { a.UserId, a.WeekOfYear });


            foreach (var statusItem in result)
            {
                var completedUsers = userList.Join(reportKeyList.Where(a => a.WeekOfYear == statusItem.WeekOfYear),
                    u => u.Id, r => r.UserId, (u, r) => u).ToList();
                statusItem.CompletedUserList = mapper.Map<List<UserSimpleOutDto>>(completedUsers);

                // Except compares user objects, and this works because the join took
                // completedUsers from the same userList instances.
                var unCompleteUsers = userList.Except(completedUsers).ToList();
                statusItem.UncompletedUserList = mapper.Map<List<UserSimpleOutDto>>(unCompleteUsers); 
            }

            return new NormalResult<List<UserWeeklyReportStatus>>()
            {
                Data = result,
            };
        }

    }
}
