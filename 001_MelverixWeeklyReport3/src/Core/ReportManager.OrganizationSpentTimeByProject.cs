/*
 * Totals the time logged against one project, per department and per task within each department,
 * optionally limited to a date range and paged by department. Report items are filtered by project
 * and dates, then reduced to department keys ordered by id. Those keys are paged, and the page is
 * joined back to the filtered items to sum time per department and task in one query. The results
 * are then assembled in memory, with each department's total equal to the sum of its tasks, and
 * the count of all matching departments drives paging.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using System.Linq.Expressions;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models.Dto;

namespace Melverix.WeeklyReport3.Core {

    public partial class ReportManager {
        //根据项目的耗时统计部门的耗时
        internal NormalResult<GetListDataResult<OrganizationSpentTimeGroupByProject>> GetOrganizationSpentTime(GetListDataArgs args) {
            // A missing projectId returns a failed result carrying the message, before any query
            // is built.
            if (args.Parameters.IsNullOrEmpty("projectId")) {
                return new NormalResult<GetListDataResult<OrganizationSpentTimeGroupByProject>>("projectId不能为空！");
            }
            var projectId = args.Parameters.GetGuidValue("projectId");
            DateTime? startDate = null;
            if (!args.Parameters.IsNullOrEmpty("startDateStr")) {
                var startDateStr = args.Parameters.GetValue("startDateStr");
                // DateTime.Parse throws on text it cannot read, so a malformed date ends in an
                // exception rather than an error result.
                startDate = DateTime.Parse(startDateStr);
            }
            DateTime? endDate = null;
            if (!args.Parameters.IsNullOrEmpty("endDateStr")) {
                var endDateStr = args.Parameters.GetValue("endDateStr");
                // Appending the last second of the day makes a date-only end bound inclusive, so
                // items logged late on that day still match.
                endDate = DateTime.Parse(endDateStr + " 23:59:59");
            }
            // Items with no SpentTime are dropped here, which lets the later sums read
            // SpentTime.Value without meeting null.
            var wrItems = dbContext.WeeklyReportItem_Project.AsNoTracking()
                .Where(m => m.SpentTime != null && m.ProjectId == projectId);
            // Each optional filter is added onto the same deferred query, so nothing reaches the
            // database until ToList or enumeration.
            if (startDate != null) {
                wrItems = wrItems.Where(m => m.Date >= startDate.Value);
            }
            if (endDate != null) {
                wrItems = wrItems.Where(m => m.Date <= endDate.Value);
            }
            //部门分组
            var organizationGroups = wrItems
                .GroupBy(m => new {
                    m.WeeklyReport.OrganizationId,
                    OrganizationName = m.WeeklyReport.Organization.Name,
                })
                .Select(m => m.Key)
                .OrderBy(m => m.OrganizationId);
            // CurrentPage counts from 1, e.g. page 3 with PageSize 20 skips 40 departments and
            // takes the next 20; the id order keeps both runs of the page on the same departments.
            var organizationPage = organizationGroups
                .Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize)//分页
                .Take(args.PagingInfo.PageSize);//分页
            //部门任务分组
            var taskSpentTimes = organizationPage
                .Join(wrItems, m => m.OrganizationId, m => m.WeeklyReport.OrganizationId,
                    (a, b) => new { a, b })
                .Select(m => new { m.a.OrganizationId, m.a.OrganizationName, TaskId = m.b.ProjectTaskId, TaskName = m.b.ProjectTask.Name, m.b.SpentTime })
                .GroupBy(m => new {
                    m.OrganizationId,
                    m.OrganizationName,
                    m.TaskId,
                    m.TaskName,
                })
                .Select(m => new {
                    organizationId = m.Key.OrganizationId,
                    organizationName = m.Key.OrganizationName,
                    taskId = m.Key.TaskId,
                    taskName = m.Key.TaskName,
                    spentTime = m.Sum(n => n.SpentTime.Value)
                })
                .ToList();
            //部门分组
            var organizationSpentTimes = new List<OrganizationSpentTimeGroupByProject>();
            // organizationPage is still a query, so this loop sends it to the database again,
            // separately from the join above.
            foreach (var item in organizationPage) {
                // Departments come from the page rather than from the task totals, so the result
                // keeps the OrganizationId order of the page.
                var organizationSpentTime = new OrganizationSpentTimeGroupByProject {
                    OrganizationId = item.OrganizationId,
                    OrganizationName = item.OrganizationName,
                };
                organizationSpentTimes.Add(organizationSpentTime);
            }
            foreach (var item in organizationSpentTimes) {
                // This filters the already loaded task totals in memory; one department can list
                // several tasks, one per distinct task id and name.
                item.Task = taskSpentTimes.Where(m => m.organizationId == item.OrganizationId)
                    .Select(m => new OrganizationSpentTimeGroupByProject_Task {
                        Id = m.taskId,
                        Name = m.taskName,
                        SpentTime = m.spentTime,
                    }).ToList();
                // The department total is the sum of its task totals, so tasks of 3 and 4.5 give
                // 7.5.
                item.SpentTime = item.Task.Sum(m => m.SpentTime);
            }

            var resultData = new GetListDataResult<OrganizationSpentTimeGroupByProject>();
            resultData.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // This counts every matching department, not just the page, and runs as a separate
            // query for the paging totals.
            var count = organizationGroups.Count();
            resultData.PagingInfo.UpdateTotalCount(count);
            resultData.Data = organizationSpentTimes;
            return new NormalResult<GetListDataResult<OrganizationSpentTimeGroupByProject>> { Data = resultData };
        }
    }

}
