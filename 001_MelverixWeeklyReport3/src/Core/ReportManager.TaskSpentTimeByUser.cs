/*
 * Builds one page of a report of time spent on tasks, broken down by user, from weekly-report task
 * items in one domain, with optional date and organization filters. The request parameters are
 * parsed into an anonymous filter object. The same filters then drive two queries: one pages
 * through the distinct matching tasks by creation time, and the other loads the matching items
 * with their report, user and task. Items for the page's tasks are grouped per user and summed in
 * memory, then attached to each task, and the total count comes from the unpaged task query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        /// <summary>
        ///     获取任务花费时间（按员工展示）
        /// </summary>
        internal NormalResult<GetListDataResult<TaskSpentTimeByUser>> GetTaskSpentTimeByUser(
            GetListDataArgs args)
        {
            // Without domainId no query runs and an error result carrying the message is returned.
            if (args.Parameters.IsNullOrEmpty("domainId"))
                return new NormalResult<GetListDataResult<TaskSpentTimeByUser>>("没有指定参数 domainId !");
            var filter = new
            {
                domainId = args.Parameters.GetGuidValue("domainId"),
                startDate = (DateTime?) null,
                endDate = (DateTime?) null,
                organizationId = (Guid?) null,
                organizationIdPath = (string) null,
            };
            // Anonymous types are immutable, so each optional filter rebuilds filter with every
            // other field carried over unchanged.
            if (!args.Parameters.IsNullOrEmpty("startDate"))
            {
                var startDateString = args.Parameters.GetValue("startDate");
                // DateTime.Parse throws on text it cannot read, and nothing here catches it.
                filter = new {filter.domainId, startDate = (DateTime?) DateTime.Parse(startDateString), filter.endDate, filter.organizationId, filter.organizationIdPath};
            }
            if (!args.Parameters.IsNullOrEmpty("endDate"))
            {
                var endDateString = args.Parameters.GetValue("endDate");
                // Adding the last millisecond of the day makes the end date inclusive, so items
                // dated on that day still pass the <= test below.
                filter = new
                {
                    filter.domainId, filter.startDate, endDate = (DateTime?) DateTime.Parse(endDateString + " 23:59:59.999"), filter.organizationId,
                    filter.organizationIdPath
                };
            }
            if (!args.Parameters.IsNullOrEmpty("organizationId"))
            {
                filter = new {filter.domainId, filter.startDate, filter.endDate, organizationId = (Guid?) args.Parameters.GetGuidValue("organizationId"), filter.organizationIdPath};
            }
            if (!args.Parameters.IsNullOrEmpty("organizationIdPath"))
            {
                filter = new {filter.domainId, filter.startDate, filter.endDate, filter.organizationId, organizationIdPath = args.Parameters.GetValue("organizationIdPath")};
            }

            // Only items with a recorded SpentTime count, so tasks whose items have no time never
            // appear.
            var query = from t in dbContext.WeeklyReportItem_Task
                where (t.DomainId == filter.domainId) && t.SpentTime.HasValue
                select t;
            if (filter.startDate != null)
                query = from t in query where t.Date >= filter.startDate.Value select t;
            if (filter.endDate != null)
                query = from t in query where t.Date <= filter.endDate.Value select t;
            // When both are given, organizationId wins and organizationIdPath is ignored; the path
            // test is a substring match on the user's organization IdPath.
            if (filter.organizationId != null)
                query = from t in query
                    where t.WeeklyReport.User.OrganizationId == filter.organizationId
                    select t;
            else if (!string.IsNullOrEmpty(filter.organizationIdPath))
                query = from t in query
                    where t.WeeklyReport.User.Organization.IdPath.Contains(filter.organizationIdPath)
                    select t;

            // Each task appears once however many matching items it has; CurrentPage is 1-based,
            // so page 3 with PageSize 20 skips 40 tasks and takes 20.
            var tasks = (from t in query select t.Task).Distinct();
            var orderedTasks = from t in tasks orderby t.CreateTime select t;
            var newTaskList = orderedTasks.Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize)
                .Take(args.PagingInfo.PageSize).ToList();

            var taskList = new List<TaskSpentTimeByUser>();
            foreach (var t in newTaskList)
            {
                var item = new TaskSpentTimeByUser();
                item.TaskId = t.Id;
                item.TaskName = t.Name;
                taskList.Add(item);
            }

            // This query repeats the task query's filters so the per-user breakdown covers exactly
            // the items that selected the tasks; the includes load the report, user and task used
            // after materialization.
            var itemQuery = from t in dbContext.WeeklyReportItem_Task.Include(r => r.WeeklyReport)
                    .ThenInclude(r => r.User).Include(r => r.Task)
                where (t.DomainId == filter.domainId) && t.SpentTime.HasValue
                select t;
            if (filter.startDate != null)
                itemQuery = from t in itemQuery where t.Date >= filter.startDate.Value select t;
            if (filter.endDate != null)
                itemQuery = from t in itemQuery where t.Date <= filter.endDate.Value select t;
            if (filter.organizationId != null)
                itemQuery = from t in itemQuery
                    where t.WeeklyReport.User.OrganizationId == filter.organizationId
                    select t;
            else if (!string.IsNullOrEmpty(filter.organizationIdPath))
                itemQuery = from t in itemQuery
                    where t.WeeklyReport.User.Organization.IdPath.Contains(filter.organizationIdPath)
                    select t;

            // All matching items are loaded, and the in-memory join then keeps only those whose
            // task is on the current page.
            var itemWeeklyReportGroups = from t in itemQuery.ToList().Join(newTaskList.ToList(),
                    (writ) => writ.TaskId, (t) => t.Id, (writ, t) => new {WeeklyReportItem_Task = writ, Task = t})
                group t.WeeklyReportItem_Task by new
                {
                    // Grouping on user and task gives one row per user per task, holding that
                    // user's items for that task.
                    UserId = t.WeeklyReportItem_Task.WeeklyReport.UserId,
                    UserName = t.WeeklyReportItem_Task.WeeklyReport.User.Name,
                    TaskId = t.WeeklyReportItem_Task.TaskId,
                };
            // Each group's SpentTime values are summed, e.g. items of 2 and 3.5 give 5.5 for that
            // user and task.
            var itemWeeklyReportGroupsList = itemWeeklyReportGroups.Select(g => new {
                g.Key.UserId,
                g.Key.UserName,
                g.Key.TaskId,
                SpentTime = g.Select(t=>t.SpentTime.Value).Sum(),
            })
                .ToList();
            foreach (var t in taskList)
            {
                // A task on the page has at least one matching item, since both queries apply the
                // same filters.
                var itemList = itemWeeklyReportGroupsList.Where(g => g.TaskId == t.TaskId);
                foreach (var i in itemList)
                {
                    var item = new TaskSpentTimeByUser_UserItem();
                    item.UserId = i.UserId;
                    item.UserName = i.UserName;
                    item.SpentTime = i.SpentTime;

                    t.UserItemList.Add(item);
                }

                // The task total is the sum of its users' totals, which equals the sum of all its
                // matching items.
                t.SpentTime = t.UserItemList.Sum((q) => q.SpentTime);
            }

            var queryResult = new GetListDataResult<TaskSpentTimeByUser>();
            queryResult.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The count runs over the unpaged distinct tasks, so it is the total across all pages,
            // not the size of this page.
            var totalCount = orderedTasks.Count();
            queryResult.PagingInfo.UpdateTotalCount(totalCount);
            queryResult.Data = taskList;

            return new NormalResult<GetListDataResult<TaskSpentTimeByUser>>()
            {
                Data = queryResult
            };
        }
    }
}
