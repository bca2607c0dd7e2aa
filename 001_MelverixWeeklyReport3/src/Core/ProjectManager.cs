/*
 * Handles projects, their project tasks and project types in the Entities context: fetch by id,
 * add, update, delete, restore and paged lists. Updates load the tracked entity and copy the
 * incoming values onto it with MelverixMapper, leaving key and bookkeeping fields alone. Projects
 * and project tasks are deleted by setting Removed through Change, while project types are removed
 * outright. Each list reads domainId from the request parameters and shares IncludeDeleted and
 * GetPage for the removed filter, counting, ordering and paging.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;

namespace Melverix.WeeklyReport3.Core
{
    /// <summary>
    /// 项目管理器：项目、项目任务和项目类型
    /// </summary>
    public class ProjectManager
    {
        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="settings">全局配置</param>
        /// <param name="entities">数据库实体</param>
        /// <param name="cachingService">缓存服务</param>
        public ProjectManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService)
        {
            this._setting = settings.Value;
            this._entities = entities;
            this._cachingService = cachingService;
        }
        #endregion

        #region Project
        /// <summary>
        /// 获取一个指定Id的项目，含负责人和状态
        /// </summary>
        internal NormalResult<Project> GetProjectById(Guid id)
        {
            // Include loads OwnerUser and Status with the project; AsNoTracking returns it
            // detached, and an unknown id gives success with null Data.
            var project = _entities.Project.AsNoTracking().Include(p => p.OwnerUser).Include(p => p.Status).FirstOrDefault(p => p.Id == id);
            return new NormalResult<Project> { Data = project };
        }

        /// <summary>
        /// 添加一个项目，名称在域内唯一
        /// </summary>
        internal NormalResult AddProject(Project project)
        {
            // Id and CreateTime are set on the caller's object before the name check, so that
            // object is changed even when the add is rejected.
            project.Id = Guid.NewGuid();
            project.CreateTime = DateTime.Now;
            // Names only clash within one domain; removed projects are counted too, so a deleted
            // project's name stays taken.
            if (_entities.Project.Any(p => p.DomainId == project.DomainId && p.Name == project.Name))
            {
                return new NormalResult("已经存在相同名称的项目");
            }
            _entities.Project.Add(project);
            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 更新一个项目，创建时间和删除标记不变
        /// </summary>
        internal NormalResult UpdateProject(Project project)
        {
            // The p.Id != project.Id term lets a project keep its own name, while another project
            // in the domain with that name blocks the update.
            if (_entities.Project.Any(p => p.DomainId == project.DomainId && p.Name == project.Name && p.Id != project.Id))
            {
                return new NormalResult("已经存在相同名称的项目");
            }
            // Loaded with tracking, so that the values copied onto it are written by SaveChanges.
            var updateTarget = _entities.Project.FirstOrDefault(p => p.Id == project.Id);
            if (updateTarget == null)
            {
                return new NormalResult("没有找到指定的项目");
            }
            // Every other public writable property of the incoming project is copied, DomainId
            // included; the true argument skips virtual ones.
            MelverixMapper.SetValuesWithoutProperties(project, updateTarget, new string[] { "Id", "CreateTime", "Removed" }, true);
            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 删除一个项目（逻辑删除）
        /// </summary>
        internal NormalResult RemoveProject(Guid id)
        {
            // The row stays and only Removed changes; an unknown id still reports success through
            // Change.
            return Change(_entities.Project.FirstOrDefault(p => p.Id == id), p => p.Removed = true);
        }

        /// <summary>
        /// 恢复一个已删除的项目
        /// </summary>
        internal NormalResult RestoreProject(Guid id)
        {
            return Change(_entities.Project.FirstOrDefault(p => p.Id == id), p => p.Removed = false);
        }

        /// <summary>
        /// 获取项目列表
        /// </summary>
        internal NormalResult<GetListDataResult<Project>> GetProjectList(GetListDataArgs args)
        {
            // Without domainId the list is refused before any query runs.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<Project>>("缺少domainId参数");
            }
            var domainId = args.Parameters.GetGuidValue("domainId");
            IQueryable<Project> queryable = _entities.Project.AsNoTracking().Include(p => p.OwnerUser).Include(p => p.Status)
                .Where(p => p.DomainId == domainId);
            if (!IncludeDeleted(args))
            {
                queryable = queryable.Where(p => p.Removed == false);
            }
            if (!args.Parameters.IsNullOrEmpty("keyword"))
            {
                var keyword = args.Parameters.GetValue("keyword");
                // Contains keeps any project whose name holds the keyword anywhere; for example,
                // "port" matches "Weekly Report".
                queryable = queryable.Where(p => p.Name.Contains(keyword));
            }
            return GetPage(queryable, args);
        }

        /// <summary>
        /// 为域创建默认项目，域内的每个任务成为它的项目任务
        /// </summary>
        internal NormalResult CreateProjectWithDefaultTasks(Guid domainId)
        {
            var project = new Project
            {
                DomainId = domainId,
                Name = "默认项目",
                SerialNumber = "001",
                CreateTime = DateTime.Now
            };
            // ToList runs the task query first, so the Select builds the ProjectTask objects in
            // memory, one for each task of the domain, copying its id and name. They take
            // project.Id from the new object and are saved with the project through its
            // ProjectTask collection in the single SaveChanges.
            project.ProjectTask = _entities.Task.Where(p => p.DomainId == domainId).ToList()
                .Select(p => new ProjectTask { DomainId = domainId, ProjectId = project.Id, TaskId = p.Id, Name = p.Name }).ToList();
            _entities.Project.Add(project);
            _entities.SaveChanges();
            return new NormalResult();
        }
        #endregion

        #region ProjectTask
        /// <summary>
        /// 获取一个指定Id的项目任务
        /// </summary>
        internal NormalResult<ProjectTask> GetProjectTaskById(Guid id)
        {
            return new NormalResult<ProjectTask> { Data = _entities.ProjectTask.AsNoTracking().FirstOrDefault(p => p.Id == id) };
        }

        /// <summary>
        /// 添加一个项目任务
        /// </summary>
        internal NormalResult AddProjectTask(ProjectTask projectTask)
        {
            // A new Id is always assigned, replacing any Id the caller sent.
            projectTask.Id = Guid.NewGuid();
            _entities.ProjectTask.Add(projectTask);
            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 更新一个项目任务，任务Id和删除标记不变
        /// </summary>
        internal NormalResult UpdateProjectTask(ProjectTask projectTask)
        {
            var updateTarget = _entities.ProjectTask.FirstOrDefault(p => p.Id == projectTask.Id);
            if (updateTarget == null)
            {
                return new NormalResult("没有找到指定的项目任务");
            }
            // TaskId and Removed are kept, so an update cannot move the item to another task or
            // undo a removal; RestoreProjectTask does the latter.
            MelverixMapper.SetValuesWithoutProperties(projectTask, updateTarget, new string[] { "Id", "TaskId", "Removed" }, true);
            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 删除一个项目任务（逻辑删除）
        /// </summary>
        internal NormalResult RemoveProjectTask(Guid id)
        {
            return Change(_entities.ProjectTask.FirstOrDefault(p => p.Id == id), p => p.Removed = true);
        }

        /// <summary>
        /// 恢复一个已删除的项目任务
        /// </summary>
        internal NormalResult RestoreProjectTask(Guid id)
        {
            return Change(_entities.ProjectTask.FirstOrDefault(p => p.Id == id), p => p.Removed = false);
        }

        /// <summary>
        /// 获取项目任务列表
        /// </summary>
        internal NormalResult<GetListDataResult<ProjectTask>> GetProjectTaskList(GetListDataArgs args)
        {
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<ProjectTask>>("缺少domainId参数");
            }
            var domainId = args.Parameters.GetGuidValue("domainId");
            // Filters stack up: the domain always, then the project when projectId is given, then
            // the removed flag.
            IQueryable<ProjectTask> queryable = _entities.ProjectTask.AsNoTracking().Where(p => p.DomainId == domainId);
            if (!args.Parameters.IsNullOrEmpty("projectId"))
            {
                var projectId = args.Parameters.GetGuidValue("projectId");
                queryable = queryable.Where(p => p.ProjectId == projectId);
            }
            if (!IncludeDeleted(args))
            {
                queryable = queryable.Where(p => p.Removed == false);
            }
            return GetPage(queryable, args);
        }
        #endregion

        #region ProjectType
        /// <summary>
        /// 获取一个指定Id的项目类型
        /// </summary>
        internal NormalResult<ProjectType> GetProjectTypeById(Guid id)
        {
            return new NormalResult<ProjectType> { Data = _entities.ProjectType.AsNoTracking().FirstOrDefault(p => p.Id == id) };
        }

        /// <summary>
        /// 添加一个项目类型
        /// </summary>
        internal NormalResult AddProjectType(ProjectType projectType)
        {
            projectType.Id = Guid.NewGuid();
            _entities.ProjectType.Add(projectType);
            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 更新一个项目类型
        /// </summary>
        internal NormalResult UpdateProjectType(ProjectType projectType)
        {
            var updateTarget = _entities.ProjectType.FirstOrDefault(p => p.Id == projectType.Id);
            if (updateTarget == null)
            {
                return new NormalResult("没有找到指定的项目类型");
            }
            // Only Id is excluded, so every other writable non-virtual property, DomainId
            // included, takes the incoming value.
            MelverixMapper.SetValuesWithoutProperties(projectType, updateTarget, new string[] { "Id" }, true);
            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 删除一个项目类型（项目类型没有删除标记，直接删除）
        /// </summary>
        internal NormalResult RemoveProjectType(Guid id)
        {
            // An unknown id skips Remove and SaveChanges and still reports success.
            var target = _entities.ProjectType.FirstOrDefault(p => p.Id == id);
            if (target != null)
            {
                _entities.ProjectType.Remove(target);
                _entities.SaveChanges();
            }
            return new NormalResult();
        }

        /// <summary>
        /// 获取项目类型列表
        /// </summary>
        internal NormalResult<GetListDataResult<ProjectType>> GetProjectTypeList(GetListDataArgs args)
        {
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<ProjectType>>("缺少domainId参数");
            }
            var domainId = args.Parameters.GetGuidValue("domainId");
            IQueryable<ProjectType> queryable = _entities.ProjectType.AsNoTracking().Where(p => p.DomainId == domainId);
            if (!args.Parameters.IsNullOrEmpty("keyword"))
            {
                var keyword = args.Parameters.GetValue("keyword");
                queryable = queryable.Where(p => p.Name.Contains(keyword));
            }
            return GetPage(queryable, args);
        }
        #endregion

        #region 公共
        /// <summary>
        /// 已删除的数据仅在 includeDeleted 为 true 时列出
        /// </summary>
        private static bool IncludeDeleted(GetListDataArgs args)
        {
            // A missing or empty includeDeleted counts as false, so lists hide removed rows by
            // default.
            return !args.Parameters.IsNullOrEmpty("includeDeleted") && args.Parameters.GetBoolValue("includeDeleted");
        }

        /// <summary>
        /// 修改并保存一条数据；Id不存在时同样返回成功
        /// </summary>
        private NormalResult Change<T>(T target, Action<T> change) where T : class
        {
            // The target must be tracked by _entities for SaveChanges to write the change; the
            // callers load it with FirstOrDefault without AsNoTracking.
            if (target != null)
            {
                change(target);
                _entities.SaveChanges();
            }
            return new NormalResult();
        }

        /// <summary>
        /// 计数、排序并取出一页，页码从1开始
        /// </summary>
        private static NormalResult<GetListDataResult<T>> GetPage<T>(IQueryable<T> queryable, GetListDataArgs args)
        {
            var result = new GetListDataResult<T>();
            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The total is counted on the filtered query before ordering and paging, so it covers
            // every matching row and not just this page.
            result.PagingInfo.UpdateTotalCount(queryable.Count());
            if (!string.IsNullOrEmpty(args.OrderBy))
            {
                // The order string is checked with WeeklyReportManager.IsOrderByValid for type T
                // before Dynamic LINQ parses it. An invalid string fails the whole request after
                // the count query has already run.
                if (!WeeklyReportManager.IsOrderByValid<T>(args.OrderBy))
                    return new NormalResult<GetListDataResult<T>>("排序参数不正确");
                queryable = queryable.OrderBy(args.OrderBy);
            }
            // Skip and Take use the page values held in result.PagingInfo after UpdateTotalCount;
            // page 3 with size 20 skips 40 rows and takes the next 20.
            result.Data = queryable.Skip((result.PagingInfo.CurrentPage - 1) * result.PagingInfo.PageSize).Take(result.PagingInfo.PageSize).ToList();
            return new NormalResult<GetListDataResult<T>> { Data = result };
        }
        #endregion

        #region dataMembers
        private readonly IMemoryCache _cachingService;
        private readonly AppSettings _setting;
        private readonly Entities _entities;
        #endregion
    }
}
