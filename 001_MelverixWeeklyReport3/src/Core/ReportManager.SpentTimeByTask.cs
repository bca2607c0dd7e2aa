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
        /// Answers with an error result when taskId is missing. The date bounds are optional.
        /// </summary>
        internal NormalResult<GetListDataResult<OrganizationSpentTimeGroupByTask>> GetOrganizationSpentTimeByTask(GetListDataArgs a)
        {
            //工作量报表-组织聚合，根据选择的任务，统计各组织在该任务上的耗时

            if (a.Parameters.IsNullOrEmpty("taskId"))
            {
                return new NormalResult<GetListDataResult<OrganizationSpentTimeGroupByTask>>("taskId不能为空");
            }

            var taskId = a.Parameters.GetGuidValue("taskId");
            DateTime? startDate = null;
            if (!a.Parameters.IsNullOrEmpty("startDate"))
            {
                var value = a.Parameters.GetValue("startDate");
                startDate = DateTime.Parse(value);
            }

            DateTime? endDate = null;
            if (!a.Parameters.IsNullOrEmpty("endDate"))
            {
                var value = a.Parameters.GetValue("endDate");
                // The end date is stretched to the last second of that day, so entries logged
                // during the end day are still counted.
                endDate = DateTime.Parse(value + " 23:59:59");
            }

            // Rows without a spent time are left out, so Value in the later Sum cannot be null.
            var ts = dbContext.WeeklyReportItem_Task.AsNoTracking().Where(t => t.SpentTime.HasValue && t.TaskId == taskId);
            if (startDate.HasValue)
            {
                ts = ts.Where(t => t.Date >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                ts = ts.Where(t => t.Date <= endDate.Value);
            }

            var gs0 = ts.GroupBy(t => new { t.WeeklyReport.OrganizationId, OrganizationName = t.WeeklyReport.Organization.Name });
            var gsTemp = gs0.Select(t => t.Key).OrderBy(t => t.OrganizationId);
            // Paging is applied to the distinct organization keys, in id order, not to report
            // rows, so each page holds PageSize whole organizations. Example: page 3 of size 10
            // skips 20 keys.
            var gs = gsTemp.Skip((a.PagingInfo.CurrentPage - 1) * a.PagingInfo.PageSize).Take(a.PagingInfo.PageSize);
            
            // Joining the paged keys back to the filtered rows keeps the sum limited to this
            // page's organizations while using every matching row of each one.
            var gst = gs.Join(ts, t => t.OrganizationId, c => c.WeeklyReport.OrganizationId, (t, c) => new { temp = t, pjtask = c });
            var gst2 = gst.GroupBy(t => new { t.temp.OrganizationId, t.temp.OrganizationName }, t => t.pjtask);

            var list = gst2.Select(t => new { t.Key.OrganizationId, t.Key.OrganizationName, SpentTime = t.Sum(c => c.SpentTime.Value) }).ToList();

            var items = new List<OrganizationSpentTimeGroupByTask>();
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
            result.PagingInfo = new ResultPagingInfo(a.PagingInfo);
            // The total counts every organization group across all pages. It is a separate query
            // from the paged list.
            var total = gsTemp.Count();
            result.PagingInfo.UpdateTotalCount(total);
            result.Data = items;

            return new NormalResult<GetListDataResult<OrganizationSpentTimeGroupByTask>>() { Data = result };
        }
    
        /// <summary>
        /// Each user's and organization's hours on one task. Answers with an error result when
        /// taskId is missing. The date bounds are optional.
        /// </summary>
        internal NormalResult<GetListDataResult<UserSpentTimeGroupByTask>> GetUserSpentTimeGroupByTask(GetListDataArgs a)
        {
            if (a.Parameters.IsNullOrEmpty("taskId"))
            {
                return new NormalResult<GetListDataResult<UserSpentTimeGroupByTask>>("taskId不能为空");
            }

            var taskId = a.Parameters.GetGuidValue("taskId");
            var ts = dbContext.WeeklyReportItem_Task.AsNoTracking().Where(t => t.SpentTime.HasValue && t.TaskId == taskId);
            if (!a.Parameters.IsNullOrEmpty("startDate"))
            {
                var startDate = DateTime.Parse(a.Parameters.GetValue("startDate"));
                ts = ts.Where(t => t.Date >= startDate);
            }
            if (!a.Parameters.IsNullOrEmpty("endDate"))
            {
                var endDate = DateTime.Parse(a.Parameters.GetValue("endDate") + " 23:59:59");
                ts = ts.Where(t => t.Date <= endDate);
            }

            var groups = ts.GroupBy(t => new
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
            result.PagingInfo = new ResultPagingInfo(a.PagingInfo);
            result.PagingInfo.UpdateTotalCount(groups.Count());
            result.Data = groups.OrderBy(t => t.UserId).ThenBy(t => t.OrganizationId).Skip((a.PagingInfo.CurrentPage - 1) * a.PagingInfo.PageSize).Take(a.PagingInfo.PageSize).ToList();

            return new NormalResult<GetListDataResult<UserSpentTimeGroupByTask>>() { Data = result };
        }
    }
}
