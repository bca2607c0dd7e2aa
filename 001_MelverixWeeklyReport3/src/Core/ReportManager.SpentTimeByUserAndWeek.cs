/*
 * Builds a paged list of weekly-report spent time grouped by user. Optional parameters narrow the
 * report query by user, by organization with a scope, and by a year and month range. The filters
 * compose on one no-tracking query that runs once, when it is ordered and materialized.
 * ToSpentTimes turns the loaded reports into spent-time rows. Paging then happens in memory over
 * distinct users rather than over reports, so each page holds whole users with all their matching
 * rows.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        internal NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUserAndWeek>> GetSpentTimeByUserAndWeek(GetListDataArgs args)
        {
            var resultData = new GetListDataResult<WeeklyReportSpentTimeGroupByUserAndWeek>();
            
            // The includes load each report's organization, its user with that user's
            // organization, and its task and project items with their tasks and projects. The
            // later Where calls only extend this query, so all filtering runs in the database.
            var query = dbContext.WeeklyReport.Include(e=>e.Organization).Include(e=>e.User).ThenInclude(e=>e.Organization).Include(e=>e.WeeklyReportItem_Task).ThenInclude(e=>e.Task).Include(e=>e.WeeklyReportItem_Project).ThenInclude(e=>e.Project).AsNoTracking();
            if (!args.Parameters.IsNullOrEmpty("userId"))
            {
                var userId = args.Parameters.GetGuidValue("userId");
                query = query.Where(e => e.UserId == userId);
            }
            if (!args.Parameters.IsNullOrEmpty("organizationId"))
            {
                // An organizationId needs a scope; without one the method returns an error result
                // before any query runs.
                if (args.Parameters.IsNullOrEmpty("scope"))
                {
                    return new NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUserAndWeek>>("scope参数不能为空！");
                }
                var organizationId = args.Parameters.GetGuidValue("organizationId");
                var scope = args.Parameters.GetIntValue("scope");
                if (scope == 0)
                {
                    // Scope 0 keeps users whose organization IdPath text contains the id. Scope 1
                    // below needs an exact organization match, and any other scope returns an
                    // error.
                    query = query.Where(e =>e.User.Organization.IdPath.Contains(organizationId.ToString()));
                }
                else if (scope == 1)
                {
                    query = query.Where(e=>e.User.Organization.Id == organizationId);
                }
                else
                {
                    return new NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUserAndWeek>>("scope参数不正确！");
                }
            }
            if (!args.Parameters.IsNullOrEmpty("startYear"))
            {
                var startYear = args.Parameters.GetIntValue("startYear");
                // A month bound limits only its own year, so 2023-11 to 2024-02 keeps December
                // and January; without a year it limits every year.
                query = query.Where(e => e.Year >= startYear);
            }
            if (!args.Parameters.IsNullOrEmpty("startMonth"))
            {
                var startMonth = args.Parameters.GetIntValue("startMonth");
                // Without startYear the bound becomes int.MaxValue, so e.Year > startYear is never
                // true and only the month test applies. With startYear 2023 and startMonth 11, a
                // 2024-02 report passes by year, while a 2023-05 report fails because 5 < 11.
                var startYear = args.Parameters.IsNullOrEmpty("startYear") ? int.MaxValue : args.Parameters.GetIntValue("startYear");
                query = query.Where(e => e.Year > startYear || e.Month >= startMonth);
            }
            if (!args.Parameters.IsNullOrEmpty("endYear"))
            {
                var endYear = args.Parameters.GetIntValue("endYear");
                query = query.Where(e => e.Year <= endYear);
            }
            if (!args.Parameters.IsNullOrEmpty("endMonth"))
            {
                var endMonth = args.Parameters.GetIntValue("endMonth");
                // int.MinValue mirrors the start case: e.Year < endYear is never true, so every
                // year must satisfy Month <= endMonth.
                var endYear = args.Parameters.IsNullOrEmpty("endYear") ? int.MinValue : args.Parameters.GetIntValue("endYear");
                query = query.Where(e => e.Year < endYear || e.Month <= endMonth);
            }

            // Ordering by Monday before grouping keeps each user's rows in week order and fixes
            // the order users first appear in, which the paging depends on; users who share a
            // first Monday follow in user id order, so every page request sees the same order.
            var reports = query.OrderBy(e => e.Monday).ThenBy(e => e.UserId).ToList();
            var spentTimes = ToSpentTimes(reports);

            // GroupBy in LINQ to Objects yields keys in order of first appearance, so userIds
            // follows the order of spentTimes.
            var userIds = spentTimes.GroupBy(e => e.UserId).Select(e => e.Key).ToList();

            resultData.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The total counts distinct users, not reports or weeks.
            var totalCount = userIds.Count();
            resultData.PagingInfo.UpdateTotalCount(totalCount);
            // Page 2 with size 10 skips the first 10 user ids and takes up to the next 10.
            var pageUserIds = userIds.Skip((resultData.PagingInfo.CurrentPage - 1) * resultData.PagingInfo.PageSize).Take(resultData.PagingInfo.PageSize).ToList();

            var list = new List<WeeklyReportSpentTimeGroupByUserAndWeek>();
            foreach (var userId in pageUserIds)
            {
                // Rows keep the order ToSpentTimes returned them in.
                var userWeeklyReportSpentTimes = spentTimes.Where(e=>e.UserId == userId).ToList();

                var item = new WeeklyReportSpentTimeGroupByUserAndWeek();
                item.UserId = userId;
                // Index 0 always exists, because each page id was taken from spentTimes.
                item.UserName = userWeeklyReportSpentTimes[0].UserName;
                item.WeeklyReportSpentTime = userWeeklyReportSpentTimes;
                list.Add(item);
            }

            resultData.Data = list;

            // Success wraps the paging info and page list; the error paths use the message
            // constructor instead.
            return new NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUserAndWeek>> { Data = resultData };
        }
    }
}
