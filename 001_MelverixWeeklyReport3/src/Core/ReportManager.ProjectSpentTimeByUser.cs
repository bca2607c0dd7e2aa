/*
 * Builds one page of a per-project spent-time report for a domain, broken down by user. Request
 * parameters become optional date and organization filters on project report items that have a
 * spent time. The distinct projects behind those items are ordered by creation time and paged. A
 * second query with the same filters loads the items with their report, user and project, joins
 * them in memory to the paged projects, and sums spent time per user and project. Those sums fill
 * each project's user list and total, and the paging info gets the count of all matching projects.
 */
using AutoMapper.Collection;
using AutoMapper.Configuration.Conventions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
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
        /// <summary>
        /// 项目花费的时间（报工）
        /// </summary>
        internal NormalResult<GetListDataResult<ProjectSpentTimeByUser>> GetProjectSpentTimeByUser(GetListDataArgs args)
        {
            // domainId is the only required parameter; without it the method returns a failed
            // result with a message and runs no query.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<ProjectSpentTimeByUser>>("参数错误");
            }

            var domainId = args.Parameters.GetGuidValue("domainId");
            DateTime? startDate = null;
            if (!args.Parameters.IsNullOrEmpty("startDate"))
            {
                var startDateString = args.Parameters.GetValue("startDate");
                // DateTime.Parse throws FormatException on an unparsable value, so a bad date ends
                // in an exception rather than a failed result.
                startDate = DateTime.Parse(startDateString);
            }
            DateTime? endDate = null;
            if (!args.Parameters.IsNullOrEmpty("endDate"))
            {
                var endDateString = args.Parameters.GetValue("endDate");
                // Appending the time makes the end bound cover the whole day: a bare day becomes
                // that day at 23:59:59, so items dated later that day still pass the <= filter.
                endDate = DateTime.Parse(endDateString + " 23:59:59");
            }
            Guid? organizationId = null;


            if (!args.Parameters.IsNullOrEmpty("organizationId"))
            {
                organizationId = args.Parameters.GetGuidValue("organizationId");
            }

            string organizationIdPath = null;
            if (!args.Parameters.IsNullOrEmpty("organizationIdPath"))
            {
                organizationIdPath = args.Parameters.GetValue("organizationIdPath");
            }

            var query = dbContext.WeeklyReportItem_Project.Where(q =>
                q.DomainId == domainId && q.SpentTime.HasValue
                );
            if (startDate.HasValue)
            {
                query = query.Where(q => q.Date >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                query = query.Where(q => q.Date <= endDate.Value);
            }
           
            // A specific organizationId takes precedence. The IdPath filter applies only when no
            // id is given, and it matches any user whose organization IdPath contains the given
            // string.
            if (organizationId.HasValue)
            {
                query = query.Where(q => q.WeeklyReport.User.OrganizationId == organizationId);
            }
            else if (!string.IsNullOrEmpty(organizationIdPath))
            {
                query = query.Where(q => q.WeeklyReport.User.Organization.IdPath.Contains(organizationIdPath));
            }

            // Ordering by CreateTime gives the pages a fixed order.
            var orderedProjectQuery = query.Select(q => q.Project)
                .Distinct()
                .OrderBy(project=>project.CreateTime);
            // CurrentPage is 1-based: page 3 with size 10 skips 20 projects and takes 10. This is
            // still a query, so the foreach below and the ToList in the join each run it against
            // the database.
            var projectList = orderedProjectQuery
                .Skip((args.PagingInfo.CurrentPage - 1) * args.PagingInfo.PageSize)
                .Take(args.PagingInfo.PageSize);

            var resultList = new List<ProjectSpentTimeByUser>();
            foreach (var project in projectList)
            {
                var item = new ProjectSpentTimeByUser();
                item.ProjectId = project.Id;
                item.ProjectName = project.Name;
                item.ProjectNumber = project.SerialNumber;
                resultList.Add(item);
            }

            // The same filters are repeated so the per-user sums cover the same items that
            // selected the projects. Include loads the report, user and project that the grouping
            // reads after ToList.
            var userItemQuery = dbContext.WeeklyReportItem_Project
                .Include(p => p.WeeklyReport)
                .ThenInclude(p => p.User)
                .Include(p => p.Project)
                .Where(q =>
                        q.DomainId == domainId && q.SpentTime.HasValue
                );
            if (startDate.HasValue)
            {
                userItemQuery = userItemQuery.Where(q => q.Date >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                userItemQuery = userItemQuery.Where(q => q.Date <= endDate.Value);
            }

            if (organizationId.HasValue)
            {
                userItemQuery = userItemQuery.Where(q => q.WeeklyReport.User.OrganizationId == organizationId);
            }
            else if (!string.IsNullOrEmpty(organizationIdPath))
            {
                userItemQuery = userItemQuery.Where(q => q.WeeklyReport.User.Organization.IdPath.Contains(organizationIdPath));
            }
            // The join runs in memory and keeps only items of projects on this page. Grouping by
            // user id, user name and project yields one summed SpentTime per user per project.
            var userGroups = from t in userItemQuery.ToList()
                             join p in projectList.ToList()
                             on t.ProjectId equals p.Id
                             group t by new { t.WeeklyReport.UserId, t.WeeklyReport.User.Name, t.ProjectId } into tg
                             select new { tg.Key.UserId, UserName = tg.Key.Name, tg.Key.ProjectId, SpentTime = tg.Sum(t => t.SpentTime.Value) };
            var userSpentTimes = userGroups.ToList();
            foreach (var model in resultList)
            {
                var projectUserList = userSpentTimes.Where(t => t.ProjectId == model.ProjectId);
                foreach (var userSpentTime in projectUserList)
                {
                    var item = new ProjectSpentTimeByUser_UserItem();
                    item.UserId = userSpentTime.UserId;
                    item.UserName = userSpentTime.UserName;
                    item.SpentTime = userSpentTime.SpentTime;
                    model.UserItemList.Add(item);
                }
                // The project total is the sum of its users' sums.
                model.SpentTime = model.UserItemList.Sum(u => u.SpentTime);
            }

            var results = new GetListDataResult<ProjectSpentTimeByUser>();
            results.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The count runs on the unpaged distinct query, so it covers all matching projects,
            // not only this page.
            var totalCount = orderedProjectQuery.Count();
            results.PagingInfo.UpdateTotalCount(totalCount);
            results.Data = resultList;

            return new NormalResult<GetListDataResult<ProjectSpentTimeByUser>>()
            {
                Data = results,
            };
        }
    }
}
