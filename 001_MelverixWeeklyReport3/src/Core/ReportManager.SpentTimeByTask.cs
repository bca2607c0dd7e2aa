/*
 * Sums the hours recorded against one task, either per organization or per user and organization,
 * and returns one page of rows with a total count. Both methods keep only task report items that
 * have a SpentTime and match the requested taskId, narrow them by optional start and end dates,
 * then group them and sum SpentTime. The queries are deferred LINQ over dbContext and run only at
 * Count or ToList. They use AsNoTracking, so the loaded items are not tracked by the context.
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
        internal NormalResult<GetListDataResult<OrganizationSpentTimeGroupByTask>> GetOrganizationSpentTimeByTask(GetListDataArgs args)
        {
            //工作量报表-组织聚合，根据选择的任务，统计各组织在该任务上的耗时

            if (args.Parameters.IsNullOrEmpty("taskId"))
            {
                // A missing taskId returns an error result before any query is built or run.
                return new NormalResult<GetListDataResult<OrganizationSpentTimeGroupByTask>>("taskId不能为空");
            }

            var taskId = args.Parameters.GetGuidValue("taskId");
            DateTime? startDate = null;
            if (!args.Parameters.IsNullOrEmpty("startDate"))
            {
                var value = args.Parameters.GetValue("startDate");
                // DateTime.Parse throws FormatException on text it cannot read, and nothing here
                // catches it, so the exception leaves this method.
                startDate = DateTime.Parse(value);
            }

            DateTime? endDate = null;
            if (!args.Parameters.IsNullOrEmpty("endDate"))
            {
                var value = args.Parameters.GetValue("endDate");
                // Adding " 23:59:59" makes the end bound cover the whole end day. An end date D
                // becomes D 23:59:59, so items at any time on D still pass the <= filter.
                endDate = DateTime.Parse(value + " 23:59:59");
            }

            // Items without a SpentTime are dropped here, so the later SpentTime.Value sums never
            // read a null.
            var taskItems = dbContext.WeeklyReportItem_Task.AsNoTracking().Where(t => t.SpentTime.HasValue && t.TaskId == taskId);
            if (startDate.HasValue)
            {
                taskItems = taskItems.Where(t => t.Date >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                taskItems = taskItems.Where(t => t.Date <= endDate.Value);
            }

            // The grouping key holds both id and name, so the name travels with each key through
            // paging and the join.
            var organizationGroups = taskItems.GroupBy(t => new { t.WeeklyReport.OrganizationId, OrganizationName = t.WeeklyReport.Organization.Name });
            var organizations = organizationGroups.Select(t => t.Key).OrderBy(t => t.OrganizationId);
            // Paging is applied to the distinct organization keys, in id order, not to report
            // rows, so each page holds PageSize whole organizations. Example: page 3 of size 10
            // skips 20 keys.
            var organizationPage = organizations.Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize).Take(args.PagingInfo.PageSize);
            
            // Joining the page of keys back to the filtered items limits the sums to the
            // organizations on this page. The items keep the task and date filters.
            var organizationItems = organizationPage.Join(taskItems, t => t.OrganizationId, c => c.WeeklyReport.OrganizationId, (t, c) => new { organization = t, taskItem = c });
            var organizationItemGroups = organizationItems.GroupBy(t => new { t.organization.OrganizationId, t.organization.OrganizationName }, t => t.taskItem);

            // ToList runs the paged join and group query and yields one summed row per
            // organization on the page.
            var list = organizationItemGroups.Select(t => new { t.Key.OrganizationId, t.Key.OrganizationName, SpentTime = t.Sum(c => c.SpentTime.Value) }).ToList();

            var items = new List<OrganizationSpentTimeGroupByTask>();
            // Each anonymous row is copied into the contract type that the result exposes.
            foreach (var v in list)
            {
                var item = new OrganizationSpentTimeGroupByTask()
                {
                    OrganizationId = v.OrganizationId,
                    OrganizationName = v.OrganizationName,
                    SpentTime = v.SpentTime
                };
                items.Add(item);
            }

            var result = new GetListDataResult<OrganizationSpentTimeGroupByTask>();
            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // Count runs as a separate query over the unpaged organization keys, so the total
            // counts every matching organization, not just this page.
            var total = organizations.Count();
            result.PagingInfo.UpdateTotalCount(total);
            result.Data = items;

            return new NormalResult<GetListDataResult<OrganizationSpentTimeGroupByTask>>() { Data = result };
        }
    
        /// <summary>
        /// Each user's and organization's hours on one task. Answers with an error result when
        /// taskId is missing. The date bounds are optional.
        /// </summary>
        internal NormalResult<GetListDataResult<UserSpentTimeGroupByTask>> GetUserSpentTimeGroupByTask(GetListDataArgs args)
        {
            if (args.Parameters.IsNullOrEmpty("taskId"))
            {
                return new NormalResult<GetListDataResult<UserSpentTimeGroupByTask>>("taskId不能为空");
            }

            var taskId = args.Parameters.GetGuidValue("taskId");
            var taskItems = dbContext.WeeklyReportItem_Task.AsNoTracking().Where(t => t.SpentTime.HasValue && t.TaskId == taskId);
            if (!args.Parameters.IsNullOrEmpty("startDate"))
            {
                var startDate = DateTime.Parse(args.Parameters.GetValue("startDate"));
                taskItems = taskItems.Where(t => t.Date >= startDate);
            }
            if (!args.Parameters.IsNullOrEmpty("endDate"))
            {
                var endDate = DateTime.Parse(args.Parameters.GetValue("endDate") + " 23:59:59");
                taskItems = taskItems.Where(t => t.Date <= endDate);
            }

            // The key pairs user with organization, so a user whose reports fall under two
            // organizations gives two rows.
            var groups = taskItems.GroupBy(t => new
            {
                t.WeeklyReport.UserId,
                UserName = t.WeeklyReport.User.Name,
                t.WeeklyReport.OrganizationId,
                OrganizationName = t.WeeklyReport.Organization.Name
            }).Select(t => new UserSpentTimeGroupByTask
            {
                UserId = t.Key.UserId,
                UserName = t.Key.UserName,
                OrganizationId = t.Key.OrganizationId,
                OrganizationName = t.Key.OrganizationName,
                SpentTime = t.Sum(c => c.SpentTime.Value)
            });

            var result = new GetListDataResult<UserSpentTimeGroupByTask>();
            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The count is taken over the grouped rows before paging, so it matches what the pages
            // hold.
            result.PagingInfo.UpdateTotalCount(groups.Count());
            // Ordering by UserId and then OrganizationId keeps pages consistent between calls.
            // Page n skips (n-1)*PageSize groups, so page 1 of size 20 skips 0 and takes the first
            // 20.
            result.Data = groups.OrderBy(t => t.UserId).ThenBy(t => t.OrganizationId).Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize).Take(args.PagingInfo.PageSize).ToList();

            return new NormalResult<GetListDataResult<UserSpentTimeGroupByTask>>() { Data = result };
        }
    }
}
