/*
 * Builds one page of a report of time spent per project and per task within a domain, optionally
 * narrowed by user, date range and organization. A single filtered query of project report items
 * is grouped into distinct projects, one page of those projects is taken, and that page is joined
 * back to the same filter to sum spent time per task. The task sums are loaded into memory and
 * attached to each project on the page, and each project's total is the sum of its tasks. The
 * total count reported for paging is the number of distinct projects, not the number of items.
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
        internal NormalResult<GetListDataResult<ProjectSpentTime>> GetProjectSpentTimes(GetListDataArgs args)
        {
            // domainId is the one required parameter; when it is missing, an error result is
            // returned instead of an exception being thrown.
            if (args.Parameters.IsNullOrEmpty("domainId"))
                return new NormalResult<GetListDataResult<ProjectSpentTime>>("缺失domainId参数");
            var domainId = args.Parameters.GetGuidValue("domainId");
            Guid? userId = null;
            if (!args.Parameters.IsNullOrEmpty("userId"))
                userId = args.Parameters.GetGuidValue("userId");

            Guid? organizationId = null;
            if (!args.Parameters.IsNullOrEmpty("organizationId"))
                organizationId = args.Parameters.GetGuidValue("organizationId");

            string organizationIdPath = null;
            if (!args.Parameters.IsNullOrEmpty("organizationIdPath"))
                organizationIdPath = args.Parameters.GetValue("organizationIdPath");

            DateTime? startDate = null;
            if (!args.Parameters.IsNullOrEmpty("startDate"))
            {
                var startDateString = args.Parameters.GetValue("startDate");
                // DateTime.Parse throws on text it cannot read, so a malformed startDate fails the
                // whole call rather than being ignored.
                startDate = DateTime.Parse(startDateString);
            }
            DateTime? endDate = null;
            if (!args.Parameters.IsNullOrEmpty("endDate"))
            {
                var endDateString = args.Parameters.GetValue("endDate");
                // The end of the day is appended so the range includes the whole end date;
                // "endDate" given as a bare day becomes that day at 23:59:59.999, and items dated
                // any time that day still pass the filter.
                endDate = DateTime.Parse(endDateString + " 23:59:59.999");
            }
            var query = dbContext.WeeklyReportItem_Project.AsNoTracking()
                .Where(_ => _.DomainId == domainId && _.SpentTime.HasValue);
            if (userId.HasValue)
                query = query.Where(_ => _.WeeklyReport.UserId == userId.Value);
            if (startDate.HasValue)
                query = query.Where(_ => _.Date >= startDate.Value);
            if (endDate.HasValue)
                query = query.Where(_ => _.Date <= endDate.Value);
            // organizationId takes precedence, and the path is used only when no id is given; the
            // path test is a substring match on IdPath, so it also matches organizations whose
            // path merely contains the given text.
            if (organizationId.HasValue)
                query = query.Where(_ => _.WeeklyReport.OrganizationId == organizationId.Value);
            else if (!string.IsNullOrEmpty(organizationIdPath))
                query = query.Where(_ => _.WeeklyReport.Organization.IdPath.Contains(organizationIdPath));
            var projectGroups = query.GroupBy(_ => new
            {
                ProjectId = _.ProjectId,
                ProjectName = _.Project.Name,
            }).Select(_ => _.Key).OrderBy(_ => _.ProjectId);
            // Pages over distinct project groups rather than rows, so each page holds whole
            // projects. CurrentPage is 1-based: page 3 with size 20 skips 40 groups. The groups
            // are ordered by project id, so both runs of the page pick the same projects.
            var projectPage = projectGroups.Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize).Take(args.PagingInfo.PageSize);
            // The join keeps only items whose project is on the current page, then groups them per
            // project and task and sums their time, giving one row per task.
            var taskQuery = projectPage
                .Join(query, _ => _.ProjectId, _2 => _2.ProjectId, (_, _2) => new
                {
                    Project = _,
                    WRItem = _2
                }).GroupBy(_ => new
                {
                    ProjectId = _.Project.ProjectId,
                    ProjectName = _.Project.ProjectName,
                    TaskId = _.WRItem.ProjectTaskId,
                    TaskName = _.WRItem.ProjectTask.Name,
                }, _ => _.WRItem).Select(_ => new
                {
                    ProjectId = _.Key.ProjectId,
                    ProjectName = _.Key.ProjectName,
                    TaskId = _.Key.TaskId,
                    TaskName = _.Key.TaskName,
                    SpentTime = _.Sum(_2 => _2.SpentTime.Value),
                });
            var taskSpentTimes = taskQuery.ToList();
            var list = new List<ProjectSpentTime>();
            // Enumerating projectPage runs the page query again, separately from taskQuery.
            foreach (var item in projectPage)
            {
                var spentTimeItem = new ProjectSpentTime() { ProjectId = item.ProjectId, ProjectName = item.ProjectName };
                list.Add(spentTimeItem);
            }
            foreach (var item in list)
            {
                item.TaskList = taskSpentTimes.Where(_ => _.ProjectId == item.ProjectId)
                    .Select(_ => new ProjectSpentTime_Task
                    {
                        TaskId = _.TaskId,
                        TaskName = _.TaskName,
                        SpentTime = _.SpentTime
                    }).ToList();
                // A project's total is the sum of its task rows; tasks of 2.5 and 4 give 6.5.
                item.SpentTime = item.TaskList.Sum(_ => _.SpentTime);
            }
            var result = new GetListDataResult<ProjectSpentTime>();
            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // This count runs one more query over the distinct project groups, so TotalCount and
            // the page size both count projects.
            var count = projectGroups.Count();
            result.PagingInfo.UpdateTotalCount(count);
            result.Data = list;
            return new NormalResult<GetListDataResult<ProjectSpentTime>> { Data = result };
        }
    }
}
