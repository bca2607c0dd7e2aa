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
            GetListDataArgs a)
        {
            // Only domainId is required; every other filter is optional and is applied only when
            // its parameter is present and non-empty.
            if (a.Parameters.IsNullOrEmpty("domainId"))
                return new NormalResult<GetListDataResult<TaskSpentTimeByUser>>("没有指定参数 domainId !");
            var x = new
            {
                domainId = a.Parameters.GetGuidValue("domainId"),
                startDate = (DateTime?) null,
                endDate = (DateTime?) null,
                organizationId = (Guid?) null,
                organizationIdPath = (string) null,
            };
            // Anonymous types are immutable, so each optional filter rebuilds x with every other
            // field carried over unchanged.
            if (!a.Parameters.IsNullOrEmpty("startDate"))
            {
                var value0 = a.Parameters.GetValue("startDate");
                x = new {x.domainId, startDate = (DateTime?) DateTime.Parse(value0), x.endDate, x.organizationId, x.organizationIdPath};
            }
            if (!a.Parameters.IsNullOrEmpty("endDate"))
            {
                var value1 = a.Parameters.GetValue("endDate");
                // The time is appended so a date-only endDate covers that whole day, e.g.
                // "2020-03-01" becomes 2020-03-01 23:59:59.999; a value that already has a time
                // part would make Parse fail.
                x = new
                {
                    x.domainId, x.startDate, endDate = (DateTime?) DateTime.Parse(value1 + " 23:59:59.999"), x.organizationId,
                    x.organizationIdPath
                };
            }
            if (!a.Parameters.IsNullOrEmpty("organizationId"))
            {
                x = new {x.domainId, x.startDate, x.endDate, organizationId = (Guid?) a.Parameters.GetGuidValue("organizationId"), x.organizationIdPath};
            }
            if (!a.Parameters.IsNullOrEmpty("organizationIdPath"))
            {
                x = new {x.domainId, x.startDate, x.endDate, x.organizationId, organizationIdPath = a.Parameters.GetValue("organizationIdPath")};
            }

            var query = from t in dbContext.WeeklyReportItem_Task
                where (t.DomainId == x.domainId) && t.SpentTime.HasValue
                select t;
            if (x.startDate != null)
                query = from t in query where t.Date >= x.startDate.Value select t;
            if (x.endDate != null)
                query = from t in query where t.Date <= x.endDate.Value select t;
            // organizationId takes precedence: when both are given, organizationIdPath is ignored.
            // The path filter is a substring match, so it also takes in units whose IdPath merely
            // contains the given path.
            if (x.organizationId != null)
                query = from t in query
                    where t.WeeklyReport.User.OrganizationId == x.organizationId
                    select t;
            else if (!string.IsNullOrEmpty(x.organizationIdPath))
                query = from t in query
                    where t.WeeklyReport.User.Organization.IdPath.Contains(x.organizationIdPath)
                    select t;

            // Paging applies to distinct tasks, not report items, so a page holds PageSize tasks
            // however many items each has. Ordering by CreateTime keeps Skip/Take stable between
            // pages, e.g. page 3 of size 20 skips 60 tasks.
            var query0 = (from t in query select t.Task).Distinct();
            var query1 = from t in query0 orderby t.CreateTime select t;
            var newTaskList = query1.Skip((a.PagingInfo.CurrentPage - 1) * a.PagingInfo.PageSize)
                .Take(a.PagingInfo.PageSize).ToList();

            var taskList = new List<TaskSpentTimeByUser>();
            foreach (var t in newTaskList)
            {
                var item = new TaskSpentTimeByUser();
                item.TaskId = t.Id;
                item.TaskName = t.Name;
                taskList.Add(item);
            }

            // These filters must stay identical to those on query, or the per-user times would be
            // drawn from a different set of items than the tasks on the page.
            var query2 = from t in dbContext.WeeklyReportItem_Task.Include(r => r.WeeklyReport)
                    .ThenInclude(r => r.User).Include(r => r.Task)
                where (t.DomainId == x.domainId) && t.SpentTime.HasValue
                select t;
            if (x.startDate != null)
                query2 = from t in query2 where t.Date >= x.startDate.Value select t;
            if (x.endDate != null)
                query2 = from t in query2 where t.Date <= x.endDate.Value select t;
            if (x.organizationId != null)
                query2 = from t in query2
                    where t.WeeklyReport.User.OrganizationId == x.organizationId
                    select t;
            else if (!string.IsNullOrEmpty(x.organizationIdPath))
                query2 = from t in query2
                    where t.WeeklyReport.User.Organization.IdPath.Contains(x.organizationIdPath)
                    select t;

            // The join runs in memory after ToList, keeping only items whose task is on the
            // current page; all matching items for the tenant are loaded first.
            var itemWeeklyReportGroups = from t in query2.ToList().Join(newTaskList.ToList(),
                    (writ) => writ.TaskId, (t) => t.Id, (writ, t) => new {WeeklyReportItem_Task = writ, Task = t})
                group t.WeeklyReportItem_Task by new
                {
                    // Grouping by user and task sums one employee's time per task across every
                    // weekly report in the range.
                    UserId = t.WeeklyReportItem_Task.WeeklyReport.UserId,
                    UserName = t.WeeklyReportItem_Task.WeeklyReport.User.Name,
                    TaskId = t.WeeklyReportItem_Task.TaskId,
                };
            var itemWeeklyReportGroupsList = itemWeeklyReportGroups.Select(g => new {
                g.Key.UserId,
                g.Key.UserName,
                g.Key.TaskId,
                SpentTime = g.Select(t=>t.SpentTime.Value).Sum(),
            })
                .ToList();
            foreach (var t in taskList)
            {
                var itemList = itemWeeklyReportGroupsList.Where(g => g.TaskId == t.TaskId);
                foreach (var i in itemList)
                {
                    var item = new TaskSpentTimeByUser_UserItem();
                    item.UserId = i.UserId;
                    item.UserName = i.UserName;
                    item.SpentTime = i.SpentTime;

                    t.UserItemList.Add(item);
                }

                // A task's total is the sum of its per-user totals; a task with no user rows would
                // get 0.
                t.SpentTime = t.UserItemList.Sum((q) => q.SpentTime);
            }

            var queryResult = new GetListDataResult<TaskSpentTimeByUser>();
            queryResult.PagingInfo = new ResultPagingInfo(a.PagingInfo);
            // The total counts distinct tasks over the full filtered set, not only the current
            // page.
            var totalCount = query1.Count();
            queryResult.PagingInfo.UpdateTotalCount(totalCount);
            queryResult.Data = taskList;

            return new NormalResult<GetListDataResult<TaskSpentTimeByUser>>()
            {
                Data = queryResult
            };
        }
    }
}
