/*
 * Builds one page of per-person time summaries from weekly reports. Reports are filtered by domain
 * and by optional user, organization and year-month bounds, then loaded with their related rows
 * and passed to ToSpentTimes, which is defined elsewhere in ReportManager. The converted entries
 * are grouped by user id, and one page of users is picked. Each user's task and project hours are
 * summed into totals, a project share and an overtime ratio. Reads go through the class's shared
 * dbContext field.
 */
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {

        /// <summary>
        /// Returns one page of people matching the filters, each with hours summed per task and per
        /// project over all matching weekly reports, plus project share of all hours spent and
        /// overtime against a 40-hour week.
        /// </summary>
        internal NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUser>> GetSpentTimeGroupByUser(GetListDataArgs args)
        {
            Guid domainId;

            // domainId is the one required filter; without it a failure result with a message and
            // no data is returned before any query is built.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUser>>("参数domainId不能为空");
            }

            GetListDataResult<WeeklyReportSpentTimeGroupByUser> getListDataResult
                = new GetListDataResult<WeeklyReportSpentTimeGroupByUser>();

            // The includes load each report's user, organizations, task items and project items,
            // so ToSpentTimes can read them once ToList has run. AsNoTracking keeps these
            // read-only rows out of the change tracker.
            var queryable = dbContext.WeeklyReport
                .Include(wr => wr.Organization)
                .Include(wr => wr.User)
                .ThenInclude(user => user.Organization)
                .Include(wr => wr.WeeklyReportItem_Task)
                .ThenInclude(wri_t => wri_t.Task)
                .Include(wr => wr.WeeklyReportItem_Project)
                .ThenInclude(wri_p => wri_p.Project)
                .AsNoTracking();

            domainId = args.Parameters.GetGuidValue(idName: "domainId");
            queryable = queryable.Where(t => t.DomainId == domainId);

            // userId is optional. Each filter is chained onto the same query, so all given filters
            // must hold together.
            if (!args.Parameters.IsNullOrEmpty("userId"))
            {
                var userId = args.Parameters.GetGuidValue(idName: "userId");
                queryable = queryable.Where(t => t.UserId == userId);
            }

            if (!args.Parameters.IsNullOrEmpty("organizationId"))
            {
                // scope is required only once organizationId is given, and it decides how the
                // organization is matched.
                if (args.Parameters.IsNullOrEmpty("scope"))
                {
                    return new NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUser>>("参数scope不能为空");
                }

                var organizationId = args.Parameters.GetGuidValue(idName: "organizationId");

                var scope = args.Parameters.GetIntValue(idName: "scope");
                if (scope == 0)
                {
                    // Scope 0 is a text search on the user's organization IdPath, so any
                    // organization whose IdPath string holds this id is kept, not just the
                    // organization itself.
                    queryable = queryable.Where(wr => wr.User.Organization.IdPath.Contains(organizationId.ToString()));
                }
                else if (scope == 1)
                {
                    // Scope 1 keeps only reports of users whose own organization is exactly this
                    // one.
                    queryable = queryable.Where(wr => wr.User.Organization.Id == organizationId);
                }
                else
                {
                    // Any scope other than 0 or 1 fails the whole call.
                    return new NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUser>>("scope必须为0(包含子部门)或1(不包含)");
                }
            }

            // Each bound is optional. A month bound limits only its own year, so 2023-11 to
            // 2024-02 keeps December and January; without a year it limits every year.
            if (!args.Parameters.IsNullOrEmpty("startYear"))
            {
                var startYear = args.Parameters.GetIntValue(idName: "startYear");
                queryable = queryable.Where(t => t.Year >= startYear);
            }

            if (!args.Parameters.IsNullOrEmpty("startMonth"))
            {
                var startMonth = args.Parameters.GetIntValue(idName: "startMonth");
                var startYear = args.Parameters.IsNullOrEmpty("startYear") ? int.MaxValue : args.Parameters.GetIntValue(idName: "startYear");
                queryable = queryable.Where(t => t.Year > startYear || t.Month >= startMonth);
            }

            if (!args.Parameters.IsNullOrEmpty("endYear"))
            {
                var endYear = args.Parameters.GetIntValue(idName: "endYear");
                queryable = queryable.Where(t => t.Year <= endYear);
            }

            if (!args.Parameters.IsNullOrEmpty("endMonth"))
            {
                var endMonth = args.Parameters.GetIntValue(idName: "endMonth");
                var endYear = args.Parameters.IsNullOrEmpty("endYear") ? int.MinValue : args.Parameters.GetIntValue(idName: "endYear");
                queryable = queryable.Where(t => t.Year < endYear || t.Month <= endMonth);
            }

            // The list is sorted by Monday, then by user id, so people come out in the order of
            // their first entry in this list, and that order fixes which people land on each page.
            var weeklyReports = queryable.OrderBy(wr => wr.Monday).ThenBy(wr => wr.UserId).ToList();

            // Every matching report is read into memory here. Paging below counts people, not
            // reports, so the database query is never limited by page size.
            var weeklyReportSpentTimes = ToSpentTimes(weeklyReports);

            // These are the distinct user ids, so the total count given for paging is the number
            // of people.
            var userIds = weeklyReportSpentTimes.GroupBy(t => t.UserId).Select(g => g.Key).ToList();

            getListDataResult.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            var count = userIds.Count();
            getListDataResult.PagingInfo.UpdateTotalCount(count);

            // For example, CurrentPage 3 with PageSize 20 skips 40 ids and takes up to 20. A page
            // past the end gives an empty list, so Data comes back empty.
            var userIdsPage = userIds.Skip((getListDataResult.PagingInfo.CurrentPage - 1) * getListDataResult.PagingInfo.PageSize)
               .Take(getListDataResult.PagingInfo.PageSize).ToList();

            List<WeeklyReportSpentTimeGroupByUser> resultData = new List<WeeklyReportSpentTimeGroupByUser>();
            foreach (var userId in userIdsPage)
            {
                // Each id came from this same list, so wrSpentTimes has at least one entry and
                // index 0 below is valid. The name is taken from that person's earliest entry.
                var wrSpentTimes = weeklyReportSpentTimes.Where(t => t.UserId == userId).ToList();

                List<WeeklyReportSpentTime_Task> weeklyReportSpentTime_Tasks = new List<WeeklyReportSpentTime_Task>();
                List<WeeklyReportSpentTime_Project> weeklyReportSpentTime_Projects = new List<WeeklyReportSpentTime_Project>();

                foreach (var item in wrSpentTimes)
                {
                    weeklyReportSpentTime_Tasks.AddRange(item.WeeklyReportSpentTime_Task);
                    weeklyReportSpentTime_Projects.AddRange(item.WeeklyReportSpentTime_Project);
                }

                WeeklyReportSpentTimeGroupByUser weeklyReportSpentTimeGroupByUser
                    = new WeeklyReportSpentTimeGroupByUser();

                weeklyReportSpentTimeGroupByUser.UserId = userId;
                weeklyReportSpentTimeGroupByUser.UserName = wrSpentTimes[0].UserName;

                // Rows are keyed by id and name together, so one task id seen under two names
                // gives two rows. For example, 3 and 5 hours on one task in two weeks become a
                // single row of 8.
                weeklyReportSpentTimeGroupByUser.WeeklyReportSpentTime_Task
                    = weeklyReportSpentTime_Tasks
                    .GroupBy(t => new { t.TaskId, t.TaskName })
                    .Select(t =>
                    new WeeklyReportSpentTime_Task
                    {
                        TaskId = t.Key.TaskId,
                        TaskName = t.Key.TaskName,
                        SpentTime = t.Sum(t => t.SpentTime)
                    }).ToList();


                // Project rows are merged in the same way as task rows, by id and name.
                weeklyReportSpentTimeGroupByUser.WeeklyReportSpentTime_Project
                    = weeklyReportSpentTime_Projects
                    .GroupBy(t => new { t.ProjectId, t.ProjectName })
                    .Select(t =>
                    new WeeklyReportSpentTime_Project
                    {
                        ProjectId = t.Key.ProjectId,
                        ProjectName = t.Key.ProjectName,
                        SpentTime = t.Sum(t => t.SpentTime)
                    }).ToList();

                weeklyReportSpentTimeGroupByUser.TotalTaskSpentTime
                    = weeklyReportSpentTimeGroupByUser.WeeklyReportSpentTime_Task
                    .Sum(t => t.SpentTime);

                weeklyReportSpentTimeGroupByUser.TotalProjectTime
                    = weeklyReportSpentTimeGroupByUser.WeeklyReportSpentTime_Project
                    .Sum(t => t.SpentTime);

                // The total adds task and project hours, so it counts both kinds of work.
                weeklyReportSpentTimeGroupByUser.TotalSpentTime
                    = weeklyReportSpentTimeGroupByUser.TotalTaskSpentTime
                    + weeklyReportSpentTimeGroupByUser.TotalProjectTime;

                // This is project hours over all hours spent. For example, 30 project hours out of
                // 40 gives 0.75.
                weeklyReportSpentTimeGroupByUser.ProjectSpentTimePrecent
                    = weeklyReportSpentTimeGroupByUser.TotalProjectTime
                    / weeklyReportSpentTimeGroupByUser.TotalSpentTime;

                // The total over all matching weeks is compared with 40. For example, 50 hours
                // gives (50 - 40) / 40 = 0.25, and 30 hours gives -0.25, which the check below
                // raises to 0.
                weeklyReportSpentTimeGroupByUser.OverWorkTimePrecent
                    = (weeklyReportSpentTimeGroupByUser.TotalSpentTime - 40) / 40f;

                if (weeklyReportSpentTimeGroupByUser.OverWorkTimePrecent < 0)
                {
                    weeklyReportSpentTimeGroupByUser.OverWorkTimePrecent = 0;
                }

                resultData.Add(weeklyReportSpentTimeGroupByUser);
            }

            // Data holds only the current page of people, while PagingInfo carries the count of
            // all matching people.
            getListDataResult.Data = resultData;

            return new NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUser>>()
            {
                Data = getListDataResult
            };
        }

    }

}
