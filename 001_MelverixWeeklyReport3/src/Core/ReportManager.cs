/*
 * Finds one user's weekly report for a given year and week, loading its organization, the user
 * with their organization, and the linked task and project items, read-only without change
 * tracking. The results go through ToSpentTimes, and the first is wrapped in a NormalResult.
 * Constructor dependencies are kept in fields shared with the class's other parts.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;
using AutoMapper;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melverix.WeeklyReport3.Core
{

    /// <summary>
    /// 周报管理器
    /// </summary>
    public partial class ReportManager
    {
        private readonly IMemoryCache memoryCache;
        private readonly AppSettings appSettings;
        private readonly Entities dbContext;
        private readonly UserManager userManager;
        private readonly IMapper mapper;

        public ReportManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService, UserManager userManager, IMapper mapper)
        {
            appSettings = settings.Value;
            dbContext = entities;
            memoryCache = cachingService;
            this.userManager = userManager;
            this.mapper = mapper;
        }

        /// <summary>
        /// 获取周报
        /// </summary>
        internal NormalResult<WeeklyReportSpentTime> GetWeeklyReportSpentTime(GetWeeklyReportByUserArgs args)
        {
            //包含连接的机构表
            var query = dbContext.WeeklyReport.Include(p => p.Organization)
                //包含连接的用户表
                .Include(p => p.User)
                .ThenInclude(p => p.Organization)
                //包含链接的任务表
                .Include(p => p.WeeklyReportItem_Task).ThenInclude(p => p.Task)
                //包含连接的项目表
                .Include(p => p.WeeklyReportItem_Project).ThenInclude(p => p.Project)
                .AsNoTracking()
                //筛选用户id和年份
                .Where(p => p.UserId == args.UserId && p.Year == args.Year && p.WeekOfYear == args.WeekOfYear);

            // ToList runs the query once with all includes loaded before conversion; the filter
            // can match several rows, but only the first converted entry is returned.
            var spentTimes = ToSpentTimes(query.ToList());
            // With no matching report, FirstOrDefault yields the default value, so callers must
            // handle an empty Data.
            return new NormalResult<WeeklyReportSpentTime>() { Data = spentTimes.FirstOrDefault() };
        }
    }
}
