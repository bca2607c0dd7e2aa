/*
 * Reads, saves, lists and deletes weekly reports through the EF Core context, and wraps every
 * outcome in a NormalResult. The single-report reads load the report with its organization, its
 * user and that user's organization, and its task and project items, all untracked. The save
 * method either inserts a new report or merges the posted items into the tracked stored report,
 * then recomputes both spent-time totals. The list method builds a filtered query from string
 * parameters, counts it for paging, orders it with a validated dynamic order-by string and returns
 * one page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;

namespace Melverix.WeeklyReport3.Core
{

    public class WeeklyReportManager
    {
        private readonly IMemoryCache _cachingService;

        public WeeklyReportManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService, UserManager userManager)
        {
            this._settings = settings.Value;
            this._entities = entities;
            this._cachingService = cachingService;
            this._userManager = userManager;
        }

        private readonly AppSettings _settings;
        private readonly Entities _entities;
        private readonly UserManager _userManager;

        /// <summary>
        /// Returns a result whose Data is null when no report has this id; because of AsNoTracking,
        /// changes to the returned graph are not saved by a later SaveChanges.
        /// </summary>
        internal NormalResult<WeeklyReport> GetWeeklyReportById(Guid id)
        {
            // The project items are included twice so that both of their references, Project and
            // ProjectTask, can be loaded with ThenInclude.
            var entity = _entities.WeeklyReport.Include(c => c.Organization)
                .Include(c => c.User).ThenInclude(c => c.Organization)
                .Include(c => c.WeeklyReportItem_Task).ThenInclude(c => c.Task)
                .Include(c => c.WeeklyReportItem_Project).ThenInclude(c => c.Project)
                .Include(c => c.WeeklyReportItem_Project).ThenInclude(c => c.ProjectTask)
                .AsNoTracking()
                .FirstOrDefault(c => c.Id == id);
            return new NormalResult<WeeklyReport>
            {
                Data = entity
            };
        }

        /// <summary>
        /// A report is inserted when its Id is empty or matches no stored row; otherwise the stored
        /// report is updated. Either way, one SaveChanges call at the end commits everything, and
        /// the report's Id is returned.
        /// </summary>
        internal NormalResult<Guid> SaveWeeklyReport(WeeklyReport weeklyReport)
        {
            if (weeklyReport.Id == Guid.Empty ||
                !_entities.WeeklyReport.Any(c => c.Id == weeklyReport.Id))
            {
                // A posted non-empty Id that matches no stored row is also replaced here, so the
                // caller must use the returned Id rather than the one it sent.
                weeklyReport.Id = Guid.NewGuid();
                // Each total is the sum of the item SpentTime values, and items with null
                // SpentTime are skipped; for example, 2, null and 3 give 5.
                weeklyReport.WeeklyReportItem_Task_SpentTime = 0;
                foreach (var w in weeklyReport.WeeklyReportItem_Task)
                {
                    w.DomainId = weeklyReport.DomainId;

                    if (w.SpentTime != null)
                        weeklyReport.WeeklyReportItem_Task_SpentTime += w.SpentTime.Value;
                }

                weeklyReport.WeeklyReportItem_Project_SpentTime = 0;
                foreach (var w in weeklyReport.WeeklyReportItem_Project)
                {
                    w.DomainId = weeklyReport.DomainId;

                    if (w.SpentTime != null)
                        weeklyReport.WeeklyReportItem_Project_SpentTime += w.SpentTime.Value;
                }
                _entities.WeeklyReport.Add(weeklyReport);
            }
            else
            {
                // The stored report is loaded with tracking, and with both item collections, so
                // that the value copies and the collection changes below are written by
                // SaveChanges.
                var entity = _entities.WeeklyReport.Include(c => c.WeeklyReportItem_Task)
                    .Include(c => c.WeeklyReportItem_Project)
                    .FirstOrDefault(c => c.Id == weeklyReport.Id);

                MelverixMapper.SetValuesSkipVirtual(weeklyReport, entity);

                // If a collection was not loaded, an empty list is put in its place so that new
                // items can be added to it.
                if (entity.WeeklyReportItem_Task == null)
                    entity.WeeklyReportItem_Task = new List<WeeklyReportItem_Task>();
                if (entity.WeeklyReportItem_Project == null)
                    entity.WeeklyReportItem_Project = new List<WeeklyReportItem_Project>();

                foreach (var item in weeklyReport.WeeklyReportItem_Task)
                {
                    item.DomainId = weeklyReport.DomainId;

                    // A posted item with an empty Id is new: it gets a fresh Id and is added both
                    // to the context and to the stored report's collection.
                    if (item.Id == Guid.Empty)
                    {
                        item.Id = Guid.NewGuid();
                        _entities.WeeklyReportItem_Task.Add(item);
                        entity.WeeklyReportItem_Task.Add(item);
                    }
                    else
                    {
                        // A posted item with a known Id has its values copied onto the tracked
                        // item; an Id that is not in the stored collection is added as a new row
                        // under that same Id.
                        var old = entity.WeeklyReportItem_Task.Where(c => c.Id == item.Id).FirstOrDefault();
                        if (old != null)
                        {
                            MelverixMapper.SetValuesSkipVirtual(item, old);
                        }
                        else
                        {
                            _entities.WeeklyReportItem_Task.Add(item);
                            entity.WeeklyReportItem_Task.Add(item);
                        }
                    }
                }

                // ToList takes a snapshot, because removing items from the collection while
                // enumerating it directly would throw. Each stored item whose Id is absent from
                // the posted list is detached from the report.
                foreach (var item in entity.WeeklyReportItem_Task.ToList())
                {
                    var posted = weeklyReport.WeeklyReportItem_Task.Where(c => c.Id == item.Id).FirstOrDefault();
                    if (posted == null)
                        entity.WeeklyReportItem_Task.Remove(item);
                }


                // The total is recomputed from the merged collection, so it covers added, updated
                // and kept items and leaves out removed ones.
                entity.WeeklyReportItem_Task_SpentTime = 0;
                foreach (var w in entity.WeeklyReportItem_Task)
                {
                    if (w.SpentTime != null)
                        entity.WeeklyReportItem_Task_SpentTime += w.SpentTime.Value;
                }

                // The project items go through the same add, update and remove steps as the task
                // items above.
                foreach (var item in weeklyReport.WeeklyReportItem_Project)
                {
                    item.DomainId = weeklyReport.DomainId;

                    if (item.Id == Guid.Empty)
                    {
                        item.Id = Guid.NewGuid();
                        _entities.WeeklyReportItem_Project.Add(item);
                        entity.WeeklyReportItem_Project.Add(item);
                    }
                    else
                    {
                        var old = entity.WeeklyReportItem_Project.Where(c => c.Id == item.Id).FirstOrDefault();
                        if (old != null)
                        {
                            MelverixMapper.SetValuesSkipVirtual(item, old);
                        }
                        else
                        {
                            _entities.WeeklyReportItem_Project.Add(item);
                            entity.WeeklyReportItem_Project.Add(item);
                        }
                    }
                }

                foreach (var item in entity.WeeklyReportItem_Project.ToList())
                {
                    var posted = weeklyReport.WeeklyReportItem_Project.Where(c => c.Id == item.Id).FirstOrDefault();
                    if (posted == null)
                        entity.WeeklyReportItem_Project.Remove(item);
                }


                entity.WeeklyReportItem_Project_SpentTime = 0;
                foreach (var w in entity.WeeklyReportItem_Project)
                {
                    if (w.SpentTime != null)
                        entity.WeeklyReportItem_Project_SpentTime += w.SpentTime.Value;
                }
            }

            _entities.SaveChanges();
            return new NormalResult<Guid>
            {
                Data = weeklyReport.Id
            };
        }

        /// <summary>
        /// A missing id is not an error; the method does nothing and returns an empty success
        /// result.
        /// </summary>
        internal NormalResult DeleteWeeklyReport(Guid id)
        {
            var entity = _entities.WeeklyReport.FirstOrDefault(c => c.Id == id);
            if (entity != null)
            {
                _entities.WeeklyReport.Remove(entity);
                _entities.SaveChanges();
            }

            return new NormalResult();
        }

        /// <summary>
        /// Finds the report for one user and one week, with the same related data as the
        /// single-report read by id; Data is null when that user has no report for that week.
        /// </summary>
        internal NormalResult<WeeklyReport> GetWeeklyReportByUser(GetWeeklyReportByUserArgs args)
        {
            var entity = _entities.WeeklyReport.Include(c => c.Organization)
                    .Include(c => c.User).ThenInclude(c => c.Organization)
                    .Include(c => c.WeeklyReportItem_Task).ThenInclude(c => c.Task)
                    .Include(c => c.WeeklyReportItem_Project).ThenInclude(c => c.Project)
                    .Include(c => c.WeeklyReportItem_Project).ThenInclude(c => c.ProjectTask)
                    .AsNoTracking()
                    .FirstOrDefault(c => c.UserId == args.UserId && c.Year == args.Year && c.WeekOfYear == args.WeekOfYear);

            return new NormalResult<WeeklyReport>
            {
                Data = entity
            };
        }

        internal NormalResult<GetListDataResult<WeeklyReport>> GetWeeklyReportList(GetListDataArgs args)
        {
            var result = new GetListDataResult<WeeklyReport>();

            // Every list query is limited to one domain, and the other parameters only narrow it
            // further.
            var domainId = args.Parameters.GetGuidValue("domainId");
            var query = _entities.WeeklyReport.Where(c => c.DomainId == domainId)
                .Include(c => c.Organization)
                .Include(c => c.User).ThenInclude(c => c.Organization)
                .AsNoTracking();

            // The item collections are loaded only when WithDetails is present and true; project
            // items then get Project but not ProjectTask.
            if (!args.Parameters.IsNullOrEmpty("WithDetails"))
            {
                var withDetails = args.Parameters.GetBoolValue("WithDetails");
                if (withDetails)
                {
                    query = query.Include(c => c.WeeklyReportItem_Task).ThenInclude(c => c.Task)
                        .Include(c => c.WeeklyReportItem_Project).ThenInclude(c => c.Project);
                }
            }

            if (!args.Parameters.IsNullOrEmpty("筛选-用户ID"))
            {
                var userId = args.Parameters.GetGuidValue("筛选-用户ID");
                query = query.Where(c => c.UserId == userId);
            }

            if (!args.Parameters.IsNullOrEmpty("筛选-组织机构ID"))
            {
                // An organization filter needs the second mode parameter: 0 keeps users whose
                // organization IdPath contains the id's text, 1 keeps users directly in that
                // organization, and any other value returns an error result.
                if (args.Parameters.IsNullOrEmpty("筛选-包含下级组织机构"))
                    return new NormalResult<GetListDataResult<WeeklyReport>>("筛选-包含下级组织机构不能为空");
                var organizationId = args.Parameters.GetGuidValue("筛选-组织机构ID");
                var type = args.Parameters.GetIntValue("筛选-包含下级组织机构");
                if (type == 0)
                    query = query.Where(c => c.User.Organization.IdPath.Contains(organizationId.ToString()));
                else if (type == 1)
                    query = query.Where(c => c.User.Organization.Id == organizationId);
                else
                    return new NormalResult<GetListDataResult<WeeklyReport>>("筛选-包含下级组织机构值不正确");
            }

            if (!args.Parameters.IsNullOrEmpty("筛选-开始年份"))
            {
                var startYear = args.Parameters.GetIntValue("筛选-开始年份");
                query = query.Where(c => c.Year >= startYear);
            }

            if (!args.Parameters.IsNullOrEmpty("筛选-开始月份"))
            {
                var startMonth = args.Parameters.GetIntValue("筛选-开始月份");
                // A month bound limits only its own year; without a year it limits every year.
                var startYear = args.Parameters.IsNullOrEmpty("筛选-开始年份") ? int.MaxValue : args.Parameters.GetIntValue("筛选-开始年份");
                // With a start year Y and a start month 6, reports in year Y pass only from month
                // 6 onward, and reports in later years pass whatever their month.
                query = query.Where(c => c.Year > startYear || c.Month >= startMonth);
            }

            if (!args.Parameters.IsNullOrEmpty("筛选-截至年份"))
            {
                var endYear = args.Parameters.GetIntValue("筛选-截至年份");
                query = query.Where(c => c.Year <= endYear);
            }

            if (!args.Parameters.IsNullOrEmpty("筛选-截至月份"))
            {
                var endMonth = args.Parameters.GetIntValue("筛选-截至月份");
                // int.MinValue makes Year < endYear always false, so without an end year every
                // report must have Month <= endMonth.
                var endYear = args.Parameters.IsNullOrEmpty("筛选-截至年份") ? int.MinValue : args.Parameters.GetIntValue("筛选-截至年份");
                query = query.Where(c => c.Year < endYear || c.Month <= endMonth);
            }

            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The total is counted before ordering and paging, so it reflects every row that
            // matches the filters.
            var totalCount = query.Count();
            result.PagingInfo.UpdateTotalCount(totalCount);

            if (!string.IsNullOrEmpty(args.OrderBy))
            {
                // The order-by text goes to System.Linq.Dynamic.Core only after every property
                // path in it has been checked against WeeklyReport, and bad text returns an error
                // result. When no order is given, reports are sorted by Monday.
                if (!IsOrderByValid<WeeklyReport>(args.OrderBy))
                    return new NormalResult<GetListDataResult<WeeklyReport>>("排序参数不正确");
                query = query.OrderBy(args.OrderBy);
            }
            else
                query = query.OrderBy(c => c.Monday);

            // The page is 1-based: with page 3 and a page size of 20, rows 41 to 60 are returned.
            result.Data = query.Skip((result.PagingInfo.CurrentPage - 1) * result.PagingInfo.PageSize).Take(result.PagingInfo.PageSize).ToList();

            return new NormalResult<GetListDataResult<WeeklyReport>>
            {
                Data = result
            };
        }


        /// <summary>
        /// Accepts comma-separated clauses, each made of a property path and an optional asc,
        /// ascending, desc or descending. For example, "User.Organization.Id desc, Monday" passes,
        /// while an empty clause, such as one left by a trailing comma, fails, and so does a clause
        /// with three tokens.
        /// </summary>
        internal static bool IsOrderByValid<T>(string orderBy)
        {
            var directions = new[] { "asc", "ascending", "desc", "descending" };
            foreach (var clause in orderBy.Split(','))
            {
                var parts = clause.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts.Length > 2)
                    return false;
                if (parts.Length == 2 && !directions.Contains(parts[1], StringComparer.OrdinalIgnoreCase))
                    return false;
                var type = typeof(T);
                // Each dotted segment is looked up as a public instance property, ignoring case,
                // on the type reached by the previous segment, and an unknown name at any step
                // rejects the whole string.
                foreach (var name in parts[0].Split('.'))
                {
                    var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property == null)
                        return false;
                    type = property.PropertyType;
                }
            }
            return true;
        }

        internal NormalResult ExecuteCustomSql(Guid userId)
        {
            // ExecuteSqlRaw turns the {0} placeholder into a database parameter holding userId.
            // The statement deletes every weekly report of that user, straight in the database and
            // without SaveChanges.
            _entities.Database.ExecuteSqlRaw("DELETE WeeklyReport WHERE UserId = {0}", userId);
            return new NormalResult();
        }
    }
}
