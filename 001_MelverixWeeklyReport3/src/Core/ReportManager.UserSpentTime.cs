/*
 * Builds a time report for the users in one domain. It loads a page of users through the user
 * manager, then adds up the spent time reported on weekly-report task items and project items,
 * each filtered by domain and an optional date range. Each item query is joined in memory against
 * the loaded users by the weekly report's user id. The results are grouped per user and per task
 * or project. The grouped sums are attached to each user's row as two subtotals, and their sum
 * becomes the user's total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.ApiContract;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        #region 用户个人统计
        /// <summary>
        /// 用户所有任务及项目所花时间累加求和
        /// </summary>
        internal NormalResult<GetListDataResult<UserSpentTime>> BuildUserSpentTimeReport(GetListDataArgs args)
        {
            // A domain id is required, because both item queries are scoped by it. Without one,
            // the method returns a failure result that carries only a message.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<UserSpentTime>>("内部错误-用户个人统计-domainId不能为空");
            }

            // 获取用户
            NormalResult<GetListDataResult<User>> userResult = userManager.GetUserList(args);
            // A failed user lookup is passed on with its own message, and no time data is queried.
            if (userResult.Successful == false)
            {
                return new NormalResult<GetListDataResult<UserSpentTime>>(userResult.Message);
            }
            List<User> users = userResult.Data.Data;

            List<UserSpentTime> userSpentTimes = new List<UserSpentTime>();

            //赋值基本信息
            foreach (User user in users)
            {
                UserSpentTime userSpentTime = new UserSpentTime();
                userSpentTime.UserId = user.Id;
                userSpentTime.UserName = user.Name;
                userSpentTime.OrganizationId = user.OrganizationId;
                userSpentTime.OrganizationName = user.Organization.Name;
                userSpentTimes.Add(userSpentTime);
            }

            Guid domainId = args.Parameters.GetGuidValue("domainId");

            DateTime? startDate = null;
            if (!args.Parameters.IsNullOrEmpty("startDate"))
            {
                string startDateString = args.Parameters.GetValue("startDate");
                // DateTime.Parse throws a FormatException on text it cannot read, so a malformed
                // start date surfaces as an exception rather than a failure result.
                startDate = DateTime.Parse(startDateString);
            }

            DateTime? endDate = null;
            if (!args.Parameters.IsNullOrEmpty("endDate"))
            {
                string endDateString = args.Parameters.GetValue("endDate");
                // The end value is expected to be a date only, so appending 23:59:59 makes the
                // range include that whole day. For example, an end of 2-Mar keeps items dated
                // 2-Mar at 15:00.
                endDate = DateTime.Parse(endDateString + " 23:59:59");
            }

            // 获取任务是查询条件
            var taskQuery = dbContext.WeeklyReportItem_Task
                .Include(a => a.WeeklyReport)
                .Include(a => a.Task)
                .Where(a => a.DomainId == domainId && a.SpentTime.HasValue);

            // The bounds are applied to each item's own Date, not to its weekly report. The query
            // is not run yet. It is enumerated by the Join below, which uses the in-memory user
            // list as the outer sequence, so every matching item row in the domain is loaded.
            if (startDate.HasValue)
            {
                taskQuery = taskQuery.Where(a => a.Date >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                taskQuery = taskQuery.Where(a => a.Date <= endDate.Value);
            }

            // 查询出来的任务列表
            var taskList = users
                .Join(taskQuery, a => a.Id, b => b.WeeklyReport.UserId, (a, b) => new { user = a, task = b })
                .GroupBy(a => new { userId = a.user.Id, TaskId = a.task.Task.Id, TaskName = a.task.Task.Name }, a => a.task)
                .Select(a => new
                {
                    UserId = a.Key.userId,
                    TaskId = a.Key.TaskId,
                    TaskName = a.Key.TaskName,
                    SpentTime = a.Sum(b => b.SpentTime.Value)
                })
                .ToList();

            //员工任务数据处理
            foreach (UserSpentTime item in userSpentTimes)
            {
                // Grouping uses the user id together with the task id and task name. A user who
                // reported nothing in range ends up with an empty list and a subtotal of 0.
                item.UserSpentTime_Task = new List<UserSpentTime_Task>();
                // taskList is already materialized by ToList, so this filter runs in memory once
                // per user.
                var list = taskList.Where(a => a.UserId == item.UserId);

                foreach (var d in list)
                {
                    UserSpentTime_Task userSpentTime_Task = new UserSpentTime_Task();
                    userSpentTime_Task.TaskId = d.TaskId;
                    userSpentTime_Task.TaskName = d.TaskName;
                    userSpentTime_Task.SpentTime = d.SpentTime;
                    item.UserSpentTime_Task.Add(userSpentTime_Task);
                }
                // For example, entries of 2 and 1 on task A, plus 2.5 on task B, give rows of 3
                // and 2.5 and a subtotal of 5.5.
                item.UserSpentTime_Task_SpentTime = item.UserSpentTime_Task.Sum(a => a.SpentTime);
            }

            // 获取项目是查询条件
            var projectQuery = dbContext.WeeklyReportItem_Project
                .Include(a => a.WeeklyReport)
                .Include(a => a.Project)
               .Where(a => a.DomainId == domainId && a.SpentTime.HasValue);

            // The project items use the same domain, the same non-null spent time and the same
            // date bounds as the task items, so the two subtotals cover the same period.
            if (startDate.HasValue)
            {
                projectQuery = projectQuery.Where(a => a.Date >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                projectQuery = projectQuery.Where(a => a.Date <= endDate.Value);
            }

            // 查询出来的项目列表
            var projectList = users
                  .Join(projectQuery, a => a.Id, b => b.WeeklyReport.UserId, (a, b) => new { user = a, project = b })
                  .GroupBy(a => new { userId = a.user.Id, ProjectId = a.project.Project.Id, ProjectName = a.project.Project.Name }, a => a.project)
                  .Select(a => new
                  {
                      UserId = a.Key.userId,
                      ProjectId = a.Key.ProjectId,
                      ProjectName = a.Key.ProjectName,
                      SpentTime = a.Sum(b => b.SpentTime.Value)
                  })
                  .ToList();

            //员工项目数据处理
            foreach (UserSpentTime item in userSpentTimes)
            {
                item.UserSpentTime_Project = new List<UserSpentTime_Project>();
                var list = projectList.Where(a => a.UserId == item.UserId);

                foreach (var d in list)
                {
                    UserSpentTime_Project userSpentTime_Project = new UserSpentTime_Project();
                    userSpentTime_Project.ProjectId = d.ProjectId;
                    userSpentTime_Project.ProjectName = d.ProjectName;
                    userSpentTime_Project.SpentTime = d.SpentTime;
                    item.UserSpentTime_Project.Add(userSpentTime_Project);
                }
                item.UserSpentTime_Project_SpentTime = item.UserSpentTime_Project.Sum(a => a.SpentTime);
            }

            //员工时间数据总和处理
            foreach (UserSpentTime item in userSpentTimes)
            {
                // Continuing the example, a task subtotal of 5.5 plus a project subtotal of 4
                // gives a total of 9.5.
                item.TotalSpentTime = item.UserSpentTime_Task_SpentTime + item.UserSpentTime_Project_SpentTime;
            } 

            GetListDataResult<UserSpentTime> listResult = new GetListDataResult<UserSpentTime>();
            listResult.Data = userSpentTimes;
            // The paging info comes from the user query, so paging counts users, not time entries.
            listResult.PagingInfo = userResult.Data.PagingInfo;

            return new NormalResult<GetListDataResult<UserSpentTime>>()
            {
                Data = listResult,
            };
        }
        #endregion
    }
}
