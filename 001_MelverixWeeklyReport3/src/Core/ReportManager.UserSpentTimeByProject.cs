/*
 * Reports the time booked against one project for each person and department pair, with a per-task
 * breakdown under each pair. The project id and optional date bounds come from the request
 * parameters and filter the booked rows that have a spent time. The distinct pairs are ordered and
 * paged, and only that page is joined back to the rows and summed per task in one query. The
 * in-memory task totals are then attached to each pair's item, and a separate count of all pairs
 * gives the paging total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        /// <summary>
        /// 获取项目类别工时（按多个人员分开统计）
        /// </summary>
        internal NormalResult<GetListDataResult<UserSpentTimeGroupByProject>> GetUserSpentTimeByProject(GetListDataArgs args)
        {
            // Without a project id the method returns an error result at once and runs no query.
            if (args.Parameters.IsNullOrEmpty("projectId"))
            {
                return new NormalResult<GetListDataResult<UserSpentTimeGroupByProject>>("missing projectId");
            }
            Guid projectId = args.Parameters.GetGuidValue("projectId");
            DateTime? startDate = null;

            if (!args.Parameters.IsNullOrEmpty("startDate"))
            {
                var text = args.Parameters.GetValue("startDate");
                // DateTime.Parse throws on text it cannot read, and nothing here catches it.
                startDate = DateTime.Parse(text);
            }

            DateTime? endDate = null;
            if (!args.Parameters.IsNullOrEmpty("endDate"))
            {
                var text = args.Parameters.GetValue("endDate");
                // Adding the last second of the day makes the end bound inclusive, so a date-only
                // value still lets rows from anywhere in that day pass the <= filter.
                endDate = DateTime.Parse(text + " 23:59:59");
            }


            // Rows without a spent time are dropped here, so the later SpentTime.Value sums never
            // meet a null.
            var entities = dbContext.WeeklyReportItem_Project.AsNoTracking().Where(m => m.SpentTime.HasValue
            && m.ProjectId == projectId);
            // The date filters only extend the query, and nothing is sent to the database yet.
            if (startDate.HasValue)
                entities = entities.Where(m => m.Date >= startDate.Value);

            if (endDate.HasValue)
                entities = entities.Where(m => m.Date <= endDate.Value);

            // Ordering by user id and then department id keeps page contents stable between
            // requests, which Skip and Take need.
            var userGroups = entities
                .GroupBy(m => new { UserId = m.WeeklyReport.UserId, UserName = m.WeeklyReport.User.Name, OrganizationId = m.WeeklyReport.OrganizationId, OrganizationName = m.WeeklyReport.Organization.Name })
                .Select(m => m.Key)
                .OrderBy(m => m.UserId).ThenBy(m => m.OrganizationId);

            // Pages over person and department pairs, not over booked rows, so one row can span
            // many tasks. Page 3 with size 20 skips 40 pairs, in id order, and takes the next 20.
            var userPage = userGroups.Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize).Take(args.PagingInfo.PageSize);

            // Joining on the page's pairs limits the task sums to those pairs, and ToList runs
            // this query once.
            var taskSpentTimes = userPage.
                Join(
                  entities,
                  o => new { UserId = o.UserId, OrganizationId = o.OrganizationId },
                  p => new { UserId = p.WeeklyReport.UserId, OrganizationId = p.WeeklyReport.OrganizationId },
                  (o, p) => new
                  {
                      o,
                      p
                  }).GroupBy(m => new
                  {
                      UserId = m.o.UserId,
                      UserName = m.o.UserName,
                      OrganizationId = m.o.OrganizationId,
                      OrganizationName = m.o.OrganizationName,
                      TaskId = m.p.ProjectTaskId,
                      TaskName = m.p.ProjectTask.Name,
                  }, m => m.p)
                 .Select(m => new
                 {
                     UserId = m.Key.UserId,
                     UserName = m.Key.UserName,
                     OrganizationId = m.Key.OrganizationId,
                     OrganizationName = m.Key.OrganizationName,
                     TaskId = m.Key.TaskId,
                     TaskName = m.Key.TaskName,
                     SpentTime = m.Sum(n => n.SpentTime.Value),
                 }).ToList();


            // userPage is still a query, so this loop runs it again against the database, apart
            // from the join above.
            List<UserSpentTimeGroupByProject> userSpentTimes = new List<UserSpentTimeGroupByProject>();

            foreach (var o in userPage)
            {
                UserSpentTimeGroupByProject item = new UserSpentTimeGroupByProject()
                {
                    UserId = o.UserId,
                    UserName = o.UserName,
                    OrganizationId = o.OrganizationId,
                    OrganizationName = o.OrganizationName,
                };
                userSpentTimes.Add(item);
            }


            // taskSpentTimes is already in memory, so this matching per pair adds no database round
            // trips.
            foreach (var item in userSpentTimes)
            {
                // Only the task totals for this item's person and department pair are kept.
                item.Task = taskSpentTimes.Where(m => m.UserId == item.UserId
                   && m.OrganizationId == item.OrganizationId)
                   .Select(m => new UserSpentTimeGroupByProject_Task()
                   {
                       Id = m.TaskId,
                       Name = m.TaskName,
                       SpentTime = m.SpentTime,
                   }).ToList();

                // The item total is the sum of its task totals, so tasks with 3 and 4.5 give 7.5.
                item.SpentTime = item.Task.Sum(m => m.SpentTime);
            }



            var result = new GetListDataResult<UserSpentTimeGroupByProject>();
            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);

            // The count covers every pair on all pages, not the booked rows, and it runs as a
            // separate query.
            var total = userGroups.Count();
            result.PagingInfo.UpdateTotalCount(total);
            result.Data = userSpentTimes;

            return new NormalResult<GetListDataResult<UserSpentTimeGroupByProject>> { Data = result };
        }
    }
}
