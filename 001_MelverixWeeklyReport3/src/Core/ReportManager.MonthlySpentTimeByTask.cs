/*
 * Builds two spent-time reports from the WeeklyReportItem_Task rows of one domain, skipping rows
 * whose SpentTime is null. Both methods narrow the query the same way. They apply an optional
 * month range only when all four of StartYear, StartMonth, EndYear and EndMonth are given, then
 * optional TaskId and UserId filters, with the user matched through the item's WeeklyReport.
 * GetMonthlySpentTimeGroupByTask pages tasks, sums each task's time per month, and pads the months
 * so every task in a page covers the same span. GetMonthlySpentTimeOfAllTasks sums per month
 * across tasks and hands the list to ToMonthlySpentTimeResult.
 */
using AutoMapper;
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
        internal NormalResult<GetListDataResult<MonthlySpentTimeGroupByTask>> GetMonthlySpentTimeGroupByTask(GetListDataArgs args)
        {
            Guid domainId = args.Parameters.GetGuidValue(UIConfig.pn_DomainId);

            IQueryable<WeeklyReportItem_Task> query = dbContext.WeeklyReportItem_Task.AsNoTracking().Where(p => p.DomainId == domainId && p.SpentTime != null);
            DateTime startDate;
            DateTime endDate;
            // If any one of the four bounds is missing or empty, no date filter is applied at all,
            // so a half-given range is ignored rather than treated as open-ended.
            if (!args.Parameters.IsNullOrEmpty("StartYear") && !args.Parameters.IsNullOrEmpty("StartMonth") && !args.Parameters.IsNullOrEmpty("EndYear") && !args.Parameters.IsNullOrEmpty("EndMonth"))
            {
                int startYear = args.Parameters.GetIntValue("StartYear");
                int startMonth = args.Parameters.GetIntValue("StartMonth");
                int endYear = args.Parameters.GetIntValue("EndYear");
                int endMonth = args.Parameters.GetIntValue("EndMonth");
                startDate = new DateTime(startYear, startMonth, 1);
                // The end bound is the last second of the end month: with EndMonth 2 in a leap
                // year, DaysInMonth gives 29 and the bound becomes day 29 at 23:59:59.
                endDate = new DateTime(endYear, endMonth, DateTime.DaysInMonth(endYear, endMonth), 23, 59, 59);

                query = query.Where(p => p.Date >= startDate && p.Date <= endDate);
            }

            if (!args.Parameters.IsNullOrEmpty(WeeklyReportItem_Task.pn_TaskId))
            {
                Guid taskId = args.Parameters.GetGuidValue(WeeklyReportItem_Task.pn_TaskId);
                query = query.Where(p => p.TaskId == taskId);
            }
            if (!args.Parameters.IsNullOrEmpty("UserId"))
            {
                Guid userId = args.Parameters.GetGuidValue("UserId");
                query = query.Where(p => p.WeeklyReport.UserId == userId);
            }

            // The TaskId and task Name key gives one group per task, and these keys are what gets
            // paged, so a page holds up to PageSize tasks rather than PageSize rows.
            var taskGroups = query.GroupBy(p => new { p.TaskId, TaskName = p.Task.Name });
            var tasks = taskGroups.Select(p => p.Key).OrderBy(p => p.TaskId);
            // Pages are one-based; page 1 skips nothing. Tasks are paged in id order.
            var taskPage = tasks.Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize).Take(args.PagingInfo.PageSize);
            // Joining the page back to the filtered query keeps only the rows of the paged tasks,
            // still under every filter above; with CurrentPage 3 and PageSize 10 these are the
            // rows of the 21st to 30th task.
            var taskItems = taskPage.Join(query, p1 => p1.TaskId, p2 => p2.TaskId, (p1, p2) => new { c = p1, b = p2 });
            var monthGroups = taskItems.GroupBy(p => new { p.c.TaskId, p.c.TaskName, p.b.Year, p.b.Month }, p => p.b);
            var monthlySpentTimes = monthGroups.Select(p => new { p.Key.TaskId, p.Key.TaskName, p.Key.Year, p.Key.Month, SpentTime = p.Sum(q => q.SpentTime.Value) });
            var orderedMonthlySpentTimes = monthlySpentTimes.OrderBy(p => p.Year).ThenBy(p => p.Month);
            // ToList runs the query once, and since the list is ordered by year then month across
            // all paged tasks, its first and last entries hold the earliest and latest month with
            // any time.
            var totalList = orderedMonthlySpentTimes.ToList();
            int minYear = 0;
            int minMonth = 0;
            int maxYear = 0;
            int maxMonth = 0;
            // On an empty list the bounds stay 0 and the padding step below is skipped.
            if (totalList.Count > 0)
            {
                minYear = totalList[0].Year;
                minMonth = totalList[0].Month;
                maxYear = totalList[totalList.Count - 1].Year;
                maxMonth = totalList[totalList.Count - 1].Month;
            }

            List<MonthlySpentTimeGroupByTask> resultList = new List<MonthlySpentTimeGroupByTask>();
            //先为这批任务创建MonthlySpentTimeGroupByTask对象，此时该对象不填充它的月份记录列表
            foreach (var task in taskPage)
            {
                MonthlySpentTimeGroupByTask item = new MonthlySpentTimeGroupByTask()
                {
                    TaskId = task.TaskId,
                    TaskName = task.TaskName
                };
                resultList.Add(item);
            }

            foreach (var item in resultList)
            {
                //填充月份记录列表数据
                item.MonthList = totalList.Where(p => p.TaskId == item.TaskId).Select(p => new MonthlySpentTimeGroupByTask_Month
                {
                    Year = p.Year,
                    Month = p.Month,
                    SpentTime = p.SpentTime
                }).ToList();
                //获取任务的总耗时
                item.SpentTime = item.MonthList.Sum(p => p.SpentTime);

                // Padding uses the span of the whole page, not each task's own span. If the page's
                // earliest month is 11 of year Y and its latest is 2 of Y+1, the loops visit
                // months 11 and 12 of Y and 1 and 2 of Y+1. Each of those months a task lacks is
                // added with SpentTime left at its default.
                if (totalList.Count > 0)
                {
                    //找出时间跨度内没有耗时记录的月份，补全为0后插入到月份记录列表中
                    for (int i = minYear; i <= maxYear; i++)
                    {
                        int fromMonth = i == minYear ? minMonth : 1;
                        int toMonth = i == maxYear ? maxMonth : 12;
                        for (int j = fromMonth; j <= toMonth; j++)
                        {
                            if (!item.MonthList.Any(p => p.Year == i && p.Month == j))
                            {
                                MonthlySpentTimeGroupByTask_Month monthSummary = new MonthlySpentTimeGroupByTask_Month()
                                {
                                    Year = i,
                                    Month = j
                                };
                                // Padded months are appended after the real ones, which is why the
                                // list is sorted again afterwards.
                                item.MonthList.Add(monthSummary);
                            }
                        }
                    }
                }
                //对月份记录列表排序一次
                item.MonthList = item.MonthList.OrderBy(p => p.Year).ThenBy(p => p.Month).ToList();
            }

            GetListDataResult<MonthlySpentTimeGroupByTask> result = new GetListDataResult<MonthlySpentTimeGroupByTask>();
            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The total counts every task group matching the filters, not just this page, and runs
            // as its own query.
            int totalCount = tasks.Count();
            result.PagingInfo.UpdateTotalCount(totalCount);
            result.Data = resultList;
            return new NormalResult<GetListDataResult<MonthlySpentTimeGroupByTask>>
            {
                Data = result
            };
        }
    
        /// <summary>
        /// Monthly totals over all tasks, with the filters of GetMonthlySpentTimeGroupByTask.
        /// </summary>
        internal NormalResult<GetListDataResult<MonthlySpentTime>> GetMonthlySpentTimeOfAllTasks(GetListDataArgs args)
        {
            Guid domainId = args.Parameters.GetGuidValue(UIConfig.pn_DomainId);

            IQueryable<WeeklyReportItem_Task> query = dbContext.WeeklyReportItem_Task.AsNoTracking().Where(p => p.DomainId == domainId && p.SpentTime != null);
            if (!args.Parameters.IsNullOrEmpty("StartYear") && !args.Parameters.IsNullOrEmpty("StartMonth") && !args.Parameters.IsNullOrEmpty("EndYear") && !args.Parameters.IsNullOrEmpty("EndMonth"))
            {
                // GetMonthRange fills both out bounds before the filter captures them.
                GetMonthRange(args, out DateTime startDate, out DateTime endDate);
                query = query.Where(p => p.Date >= startDate && p.Date <= endDate);
            }

            if (!args.Parameters.IsNullOrEmpty(WeeklyReportItem_Task.pn_TaskId))
            {
                Guid taskId = args.Parameters.GetGuidValue(WeeklyReportItem_Task.pn_TaskId);
                query = query.Where(p => p.TaskId == taskId);
            }
            if (!args.Parameters.IsNullOrEmpty("UserId"))
            {
                Guid userId = args.Parameters.GetGuidValue("UserId");
                query = query.Where(p => p.WeeklyReport.UserId == userId);
            }

            // Grouping by Year and Month alone sums all tasks' time for a month into one entry;
            // the list is not paged here, and months with no time are not added.
            var months = query.GroupBy(p => new { p.Year, p.Month })
                .OrderBy(p => p.Key.Year).ThenBy(p => p.Key.Month)
                .Select(p => new MonthlySpentTime { Year = p.Key.Year, Month = p.Key.Month, SpentTime = p.Sum(q => q.SpentTime.Value) })
                .ToList();
            return ToMonthlySpentTimeResult(args, months);
        }
    }
}
