/*
 * Builds month-by-month spent-time reports from project report items in one domain, with optional
 * filters for a month range, a project and a user. Only items that have a spent time are counted.
 * The per-project method pages projects in id order, sums each project's time per month, and pads
 * every project on the page with zero months so that all of them cover the same span. The
 * all-projects method sums time per month across projects and returns every month through the two
 * private helpers.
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
        /// Works in four steps: it filters the items, picks one page of distinct projects, joins
        /// that page back to the filtered items to sum time per year and month, and then builds one
        /// result per project with a full, ordered month list.
        /// </summary>
        internal NormalResult<GetListDataResult<MonthlySpentTimeGroupByProject>> GetMonthlySpentTimeGroupByProject(GetListDataArgs request)
        {
            var domainId = request.Parameters.GetGuidValue("domainId");

            // The HasValue condition is what lets the later sums read SpentTime.Value without
            // hitting a null.
            var results = dbContext.WeeklyReportItem_Project.AsNoTracking().Where(a => a.DomainId == domainId && a.SpentTime.HasValue == true);

            // The date filter applies only when all four range parameters are present. If any one
            // of them is missing, items from every date are kept.
            if (!(request.Parameters.IsNullOrEmpty("startYear") || request.Parameters.IsNullOrEmpty("startMonth") || request.Parameters.IsNullOrEmpty("endYear") || request.Parameters.IsNullOrEmpty("endMonth")))
            {
                var startYear = request.Parameters.GetIntValue("startYear");
                var startMonth = request.Parameters.GetIntValue("startMonth");
                var endYear = request.Parameters.GetIntValue("endYear");
                var endMonth = request.Parameters.GetIntValue("endMonth");

                DateTime startDate = new DateTime(startYear, startMonth, 1);
                // The end is the last second of the end month. For example, endMonth 2 in a
                // non-leap year gives day 28 at 23:59:59. An out-of-range month or year makes the
                // DateTime constructor throw.
                DateTime endDate = new DateTime(endYear, endMonth, DateTime.DaysInMonth(endYear, endMonth), 23, 59, 59);

                results = results.Where(a => a.Date >= startDate && a.Date <= endDate);
            }

            if (!request.Parameters.IsNullOrEmpty("projectId"))
            {
                var projectId = request.Parameters.GetGuidValue("projectId");
                results = results.Where(a => a.ProjectId == projectId);
            }

            if (!request.Parameters.IsNullOrEmpty("userId"))
            {
                var userId = request.Parameters.GetGuidValue("userId");
                results = results.Where(a => a.WeeklyReport.UserId == userId);
            }

            // Each project appears once, with its name and serial number. The id ordering gives
            // Skip and Take below a stable order to page over.
            var groupResult = results.GroupBy(a => new { a.ProjectId, a.Project.Name, a.Project.SerialNumber })
                .Select(a => new
                {
                    ProjectId = a.Key.ProjectId,
                    ProjectName = a.Key.Name,
                    ProjectSerialNumber = a.Key.SerialNumber
                })
                .OrderBy(a => a.ProjectId);

            // A page number of 1 skips nothing; the page counts from 1. Projects are paged in id
            // order.
            var matchingResult = groupResult
                .Skip((request.PagingInfo.CurrentPage - 1) * request.PagingInfo.PageSize)
                .Take(request.PagingInfo.PageSize);

            // Only items of projects on this page are summed. Months come from the items' Year and
            // Month fields, not from Date. Sorting by year and then month puts the earliest month
            // first and the latest month last, which the span below relies on.
            var dateResults = matchingResult.Join(results,
              project => project.ProjectId,
              report => report.ProjectId,
              (project, report) => new
              {
                  Project = project,
                  Report = report
              }).GroupBy(a => new
              {
                  a.Project.ProjectId,
                  a.Project.ProjectName,
                  a.Project.ProjectSerialNumber,
                  a.Report.Year,
                  a.Report.Month
              }, a => a.Report).Select(a => new
              {
                  ProjectId = a.Key.ProjectId,
                  ProjectName = a.Key.ProjectName,
                  ProjectSerialNumber = a.Key.ProjectSerialNumber,
                  Year = a.Key.Year,
                  Month = a.Key.Month,
                  SpentTime = a.Sum(b => b.SpentTime.Value)
              }).OrderBy(a=>a.Year).ThenBy(a=>a.Month).ToList();

            // When the page has no data, these stay zero and the padding loop is skipped.
            int minYear = 0,minMonth=0,maxYear=0,maxMonth=0; 
            if (dateResults.Count > 0)
            {
                minYear= dateResults[0].Year;
                minMonth = dateResults[0].Month;
                maxYear = dateResults[dateResults.Count - 1].Year;
                maxMonth = dateResults[dateResults.Count - 1].Month;
            }

            List<MonthlySpentTimeGroupByProject> spentTimes = new List<MonthlySpentTimeGroupByProject>();
            // Enumerating the page query here runs it against the database again.
            foreach (var item in matchingResult)
            {
                MonthlySpentTimeGroupByProject spentTime = new MonthlySpentTimeGroupByProject()
                {
                    ProjectId = item.ProjectId,
                    ProjectName = item.ProjectName,
                    ProjectSerialNumber = item.ProjectSerialNumber
                };
                spentTimes.Add(spentTime);
            }


            foreach (var item in spentTimes)
            {
                // Takes this project's monthly sums from the already loaded list, so no further
                // query is made per project.
                item.MonthList = dateResults.Where(a => a.ProjectId == item.ProjectId).Select(a => new MonthlySpentTimeGroupByProject_Month()
                {
                    Year = a.Year,
                    Month = a.Month,
                    SpentTime = a.SpentTime
                }).ToList();

                // The total is taken before padding, and the padded zero months would not change
                // it anyway.
                item.SpentTime = item.MonthList.Sum(a => a.SpentTime);

                if(dateResults.Count > 0)
                {
                    // This walks every month from the earliest to the latest month on the page.
                    // For example, if the earliest is month 11 of year Y and the latest is month 2
                    // of Y+1, it visits months 11 and 12 of Y, then months 1 and 2 of Y+1, and
                    // adds a zero entry for each month the project lacks.
                    for (int i = minYear; i <= maxYear; i++)
                    {
                        int firstMonth = i == minYear ? minMonth : 1;
                        int lastMonth = i == maxYear ? maxMonth : 12;
                        for(int j = firstMonth; j <= lastMonth; j++)
                        {
                            if(!item.MonthList.Any(a => a.Year == i && a.Month == j))
                            {
                                var monthInfo = new MonthlySpentTimeGroupByProject_Month()
                                {
                                    Year = i,
                                    Month = j,
                                    SpentTime = 0
                                };

                                item.MonthList.Add(monthInfo);
                            }
                        }
                    }
                }

                // The padded months were appended at the end of the list, so the list is sorted
                // again here.
                item.MonthList = item.MonthList.OrderBy(a => a.Year).ThenBy(a => a.Month).ToList();
            }

            var returnResult = new GetListDataResult<MonthlySpentTimeGroupByProject>();
            returnResult.PagingInfo = new ResultPagingInfo(request.PagingInfo);
            // This counts all matching projects, not just the ones on this page, so the caller can
            // work out the number of pages. It runs as a separate query.
            int totalCount = groupResult.Count();
            returnResult.PagingInfo.UpdateTotalCount(totalCount);

            returnResult.Data = spentTimes;
            return new NormalResult<GetListDataResult<MonthlySpentTimeGroupByProject>>() { Data = returnResult };
        }
    
        /// <summary>
        /// Monthly totals over all projects, with the filters of GetMonthlySpentTimeGroupByProject.
        /// </summary>
        internal NormalResult<GetListDataResult<MonthlySpentTime>> GetMonthlySpentTimeOfAllProjects(GetListDataArgs request)
        {
            var domainId = request.Parameters.GetGuidValue("domainId");

            var results = dbContext.WeeklyReportItem_Project.AsNoTracking().Where(a => a.DomainId == domainId && a.SpentTime.HasValue == true);

            if (!(request.Parameters.IsNullOrEmpty("startYear") || request.Parameters.IsNullOrEmpty("startMonth") || request.Parameters.IsNullOrEmpty("endYear") || request.Parameters.IsNullOrEmpty("endMonth")))
            {
                // Uses the same first-day and last-second bounds as the inline code of the
                // per-project method.
                GetMonthRange(request, out DateTime startDate, out DateTime endDate);
                results = results.Where(a => a.Date >= startDate && a.Date <= endDate);
            }

            if (!request.Parameters.IsNullOrEmpty("projectId"))
            {
                var projectId = request.Parameters.GetGuidValue("projectId");
                results = results.Where(a => a.ProjectId == projectId);
            }

            if (!request.Parameters.IsNullOrEmpty("userId"))
            {
                var userId = request.Parameters.GetGuidValue("userId");
                results = results.Where(a => a.WeeklyReport.UserId == userId);
            }

            // Months with no matching items are left out, because this method does not pad missing
            // months with zeros.
            var months = results.GroupBy(a => new { a.Year, a.Month })
                .OrderBy(a => a.Key.Year).ThenBy(a => a.Key.Month)
                .Select(a => new MonthlySpentTime { Year = a.Key.Year, Month = a.Key.Month, SpentTime = a.Sum(b => b.SpentTime.Value) })
                .ToList();
            return ToMonthlySpentTimeResult(request, months);
        }

        /// <summary>
        /// The first day of the start month and the last second of the end month.
        /// </summary>
        private static void GetMonthRange(GetListDataArgs request, out DateTime startDate, out DateTime endDate)
        {
            var startYear = request.Parameters.GetIntValue("startYear");
            var startMonth = request.Parameters.GetIntValue("startMonth");
            var endYear = request.Parameters.GetIntValue("endYear");
            var endMonth = request.Parameters.GetIntValue("endMonth");
            startDate = new DateTime(startYear, startMonth, 1);
            // For example, endMonth 12 gives day 31 at 23:59:59. An invalid month or year throws
            // here.
            endDate = new DateTime(endYear, endMonth, DateTime.DaysInMonth(endYear, endMonth), 23, 59, 59);
        }

        /// <summary>
        /// All months come back on one page; the total is the number of months.
        /// </summary>
        private static NormalResult<GetListDataResult<MonthlySpentTime>> ToMonthlySpentTimeResult(GetListDataArgs request, List<MonthlySpentTime> months)
        {
            var returnResult = new GetListDataResult<MonthlySpentTime>();
            returnResult.PagingInfo = new ResultPagingInfo(request.PagingInfo);
            // The paging settings are copied from the request, but the requested page size does
            // not limit the data. The total count equals the number of months returned.
            returnResult.PagingInfo.UpdateTotalCount(months.Count);
            returnResult.Data = months;
            return new NormalResult<GetListDataResult<MonthlySpentTime>>() { Data = returnResult };
        }
    }
}
