/*
 * Builds a paged report of total spent time per task from weekly report task items. Items are
 * filtered by the required domain and by optional user, date range and organization filters. The
 * matching items are grouped by task and the task groups are paged in task id order. Each page of
 * task keys is then joined back to the filtered items to sum their spent time, while the total
 * count covers all matching tasks.
 */
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        internal NormalResult<GetListDataResult<TaskSpentTime>> GetTaskSpentTimeReport(GetListDataArgs args)
        {
            // Without DomainId a failure result carrying a message is returned before any query is
            // built.
            if (args.Parameters.IsNullOrEmpty("DomainId"))
            {
                return new NormalResult<GetListDataResult<TaskSpentTime>>("DomainId参数缺失！");
            }

            var domainId = args.Parameters.GetGuidValue("DomainId");
            Guid? userId = null;
            if (!args.Parameters.IsNullOrEmpty("UserId"))
            {
                userId = args.Parameters.GetGuidValue("UserId");
            }

            Guid? organizationId = null;
            if (!args.Parameters.IsNullOrEmpty("OrganizationId"))
            {
                organizationId = args.Parameters.GetGuidValue("OrganizationId");
            }
            string organizationIdPath = null;
            if (!args.Parameters.IsNullOrEmpty("OrganizationIdPath"))
            {
                organizationIdPath = args.Parameters.GetValue("OrganizationIdPath");
            }

            DateTime? startDate = null;

            if (!args.Parameters.IsNullOrEmpty("StartDate"))
            {
                var startDateString = args.Parameters.GetValue("StartDate");
                // DateTime.Parse throws on text it cannot read, and nothing here catches it.
                startDate = DateTime.Parse(startDateString);
            }

            DateTime? endDate = null;
            if (!args.Parameters.IsNullOrEmpty("EndDate"))
            {
                var endDateString = args.Parameters.GetValue("EndDate");
                // Appending the last second of the day makes a plain date inclusive, so items
                // timestamped any time on the end date still pass the filter below.
                endDate = DateTime.Parse(endDateString + " 23:59:59");
            }

            // Items without a spent time are excluded, so the sum below can use SpentTime.Value;
            // AsNoTracking skips change tracking for this read.
            IQueryable<WeeklyReportItem_Task> taskItemQuery = dbContext.WeeklyReportItem_Task.Where(item => item.DomainId == domainId && item.SpentTime.HasValue).AsNoTracking();

            if (userId.HasValue)
            {
                taskItemQuery = taskItemQuery.Where(item => item.WeeklyReport.UserId == userId.Value);
            }

            if (startDate.HasValue)
            {
                taskItemQuery = taskItemQuery.Where(item => item.Date >= startDate.Value);
            }

            if (endDate.HasValue)
            {
                taskItemQuery = taskItemQuery.Where(item => item.Date <= endDate.Value);
            }

            // An organization id takes precedence, and the path filter applies only when no id is
            // given. The path filter keeps any organization whose IdPath contains the given text.
            if (organizationId.HasValue)
            {
                taskItemQuery = taskItemQuery.Where(item => item.WeeklyReport.OrganizationId == organizationId);
            }
            else if (!string.IsNullOrEmpty(organizationIdPath))
            {
                taskItemQuery = taskItemQuery.Where(item => item.WeeklyReport.Organization.IdPath.Contains(organizationIdPath));
            }


            var groups = taskItemQuery.GroupBy(item => new { item.TaskId, TaskName = item.Task.Name }).Select(item => item.Key).OrderBy(item => item.TaskId);
            // CurrentPage is 1-based: page 2 with PageSize 20 skips 20 tasks, in task id order.
            var groupsPage = groups.Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize).Take(args.PagingInfo.PageSize);

            // The join limits the sums to the current page of tasks, and every summed item has
            // passed all the filters above. Each task's SpentTime is the total of its items'
            // values.
            var query = (from c in groupsPage
                         join b in taskItemQuery
                         on c.TaskId equals b.TaskId
                         select new { c, b }).GroupBy(item => new { item.c.TaskId, item.c.TaskName }, item => item.b).Select(i => new { i.Key.TaskId, i.Key.TaskName, SpentTime = i.Sum(m => m.SpentTime.Value) }).ToList();

            List<TaskSpentTime> result = new List<TaskSpentTime>();
            foreach( var item in query)
            {
                TaskSpentTime resultItem = new TaskSpentTime
                {
                    TaskId = item.TaskId,
                    TaskName = item.TaskName,
                    SpentTime = item.SpentTime
                };
                result.Add(resultItem);
            }



            GetListDataResult<TaskSpentTime> resultData = new GetListDataResult<TaskSpentTime>();
            resultData.PagingInfo = new ResultPagingInfo(args.PagingInfo);


            // The count runs over all task groups rather than the page, so the paging info reports
            // every matching task.
            var totalCount = groups.Count();
            resultData.PagingInfo.UpdateTotalCount(totalCount);
            resultData.Data = result;

            return new NormalResult<GetListDataResult<TaskSpentTime>> { Data = resultData };
        }
    }
}
