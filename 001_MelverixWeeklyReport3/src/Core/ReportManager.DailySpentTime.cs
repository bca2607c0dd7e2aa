/*
 * Builds spent-time summaries from weekly report data. ToSpentTimes turns loaded reports into one
 * entry per report, with hours summed per task and per project. GetDailySpentTimeGroupedByUser
 * checks the query parameters and takes a page of users from userManager. It then loads one task's
 * items for a domain and date range from dbContext and spreads them into a day-by-day grid for
 * each user. Paging comes from the user query, so the grid covers only the users on that page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        private List<WeeklyReportSpentTime> ToSpentTimes(List<WeeklyReport> reports)
        {
            // One entry per report: its user, its Monday, the week's project total, and its hours
            // summed per task and per project.
            var spentTimes = reports.Select(r => new WeeklyReportSpentTime
            {
                UserId = r.UserId,
                UserName = r.User?.Name,
                Monday = r.Monday,
                WeeklyReportItem_Project_SpentTime = r.WeeklyReportItem_Project_SpentTime,
                WeeklyReportSpentTime_Task = r.WeeklyReportItem_Task.Where(t => t.SpentTime.HasValue)
                    .GroupBy(t => new { t.TaskId, TaskName = t.Task?.Name })
                    .Select(g => new WeeklyReportSpentTime_Task
                    {
                        TaskId = g.Key.TaskId,
                        TaskName = g.Key.TaskName,
                        SpentTime = g.Sum(t => t.SpentTime.Value),
                        Content = string.Join(Environment.NewLine, g.Select(t => t.Content).Where(c => !string.IsNullOrEmpty(c)))
                    }).ToList(),
                WeeklyReportSpentTime_Project = r.WeeklyReportItem_Project.Where(p => p.SpentTime.HasValue)
                    .GroupBy(p => new { p.ProjectId, ProjectName = p.Project?.Name })
                    .Select(g => new WeeklyReportSpentTime_Project
                    {
                        ProjectId = g.Key.ProjectId,
                        ProjectName = g.Key.ProjectName,
                        SpentTime = g.Sum(p => p.SpentTime.Value)
                    }).ToList()
            }).ToList();
            return spentTimes;
        }

        internal NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>>
            GetDailySpentTimeGroupedByUser(
                GetListDataArgs args)
        {
            // Each missing parameter ends the call before any user or database query runs.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>>(
                    "domainId不能为空");
            }

            if (args.Parameters.IsNullOrEmpty("taskId"))
            {
                return new NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>>(
                    "taskId不能为空");
            }

            // A missing start or end date ends the call with an empty message rather than a named
            // field.
            if (args.Parameters.IsNullOrEmpty("startDate") || args.Parameters.IsNullOrEmpty("endDate"))
            {
                return new NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>>("");
            }


            // The same args go to the user query, so its filters and paging decide which users get
            // rows.
            var users = userManager.GetUserList(args);
            if (!users.Successful)
            {
                return new NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>>(users
                    .Message);
            }

            var userList = users.Data.Data;

            var data = new List<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>();

            foreach (var user in userList)
            {
                var entry = new DailyWeeklyReportSpentTimeListGroupByUserAndTaskType();
                entry.UserId = user.Id;
                entry.UserName = user.Name;
                entry.OrganizationId = user.OrganizationId;
                entry.OrganizationName = user.Organization.Name;

                data.Add(entry);
            }

            var domainId = args.Parameters.GetGuidValue("domainId");
            var taskId = args.Parameters.GetGuidValue("taskId");
            var startDate = args.Parameters.GetDateTimeValue("startDate");
            var endDateString = args.Parameters.GetValue("endDate");
            // Adding 23:59:59 to the end date string makes the range cover the whole last day. An
            // item dated at noon on the end date still passes t.Date <= endDate.
            var endDate = DateTime.Parse(endDateString + " 23:59:59");

            // The WeeklyReport and Task includes load UserId and Task.Name, which the join and the
            // grid read after ToList.
            var existTaskSpentTimes = dbContext.WeeklyReportItem_Task
                .Include(t => t.WeeklyReport)
                .Include(t => t.Task)
                .Where(t => t.DomainId == domainId && t.SpentTime.HasValue && t.TaskId == taskId &&
                            t.Date >= startDate && t.Date <= endDate).ToList();

            // The join keeps only items whose report belongs to a user on the current page. It
            // returns the items themselves and discards the user.
            var group = userList.Join(existTaskSpentTimes,
                user => user.Id,
                wf => wf.WeeklyReport.UserId,
                (user, wf) => wf).ToList();

            foreach (var item in data)
            {
                item.DailyTaskSpentTime = new List<DailyWeeklyReportItem_TaskSpentTime>();

                // Makes one slot per calendar day from startDate through the end date, both
                // included. For example, a Monday-to-Wednesday range gives three slots.
                for (var date = startDate; date <= endDate.Date; date = date.AddDays(1))
                {
                    var dailyTaskSpentTime = new DailyWeeklyReportItem_TaskSpentTime();
                    dailyTaskSpentTime.Date = date;
                    item.DailyTaskSpentTime.Add(dailyTaskSpentTime);
                }


                var groupTask = group.Where(g => g.WeeklyReport.UserId == item.UserId);
                foreach (var task in groupTask)
                {
                    // Finds the slot whose Date equals the item's date part.
                    var dayReport =
                        item.DailyTaskSpentTime.FirstOrDefault(d => d.Date == task.Date.Value.Date);

                    var reportTask = new WeeklyReportSpentTime_Task();
                    reportTask.TaskId = task.TaskId;
                    reportTask.TaskName = task.Task.Name;
                    reportTask.SpentTime = task.SpentTime.Value;
                    reportTask.Content = task.Content;
                    // Each item is added on its own and its hours are not summed, unlike in
                    // ToSpentTimes, so one day can list several entries for the same task.
                    dayReport.WeeklyReportSpentTime_Task.Add(reportTask);
                }
            }

            var list = new GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>();
            list.Data = data;
            // Paging info is taken from the user query, so pages count users, not task items.
            list.PagingInfo = users.Data.PagingInfo;

            return new NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>>()
                {Data = list};
        }
    }
}
