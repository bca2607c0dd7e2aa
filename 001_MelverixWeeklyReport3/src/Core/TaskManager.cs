/*
 * Keeps the Task records of a domain in the Entities database context. It looks tasks up, adds and
 * updates them with a name that must be unique within a domain, hides and restores them through
 * the Removed flag, lists them in filtered pages and seeds three default tasks. Failures come back
 * as a NormalResult that carries a message. Every write method calls SaveChanges itself, so no
 * separate commit step is needed.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.Common;

namespace Melverix.WeeklyReport3.Core
{
    /// <summary>
    /// 任务管理器
    /// </summary>
    public class TaskManager
    {
        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="settings">全局配置</param>
        /// <param name="entities">数据库实体</param>
        /// <param name="cachingService">缓存服务</param>
        public TaskManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService)
        {
            this._setting = settings.Value;
            this._entities = entities;
            this._cachingService = cachingService;
        }
        #endregion

        #region GetTaskById
        /// <summary>
        /// 获取一个指定Id的Task
        /// </summary>
        /// <param name="id">Task的Id</param>
        /// <returns>Task</returns>
        internal NormalResult<Models.Task> GetTaskById(Guid id)
        {
            // AsNoTracking returns a detached entity, so changes to it are not saved. No Removed
            // filter is applied, so a soft-deleted task is still returned.
            var result = from p in this._entities.Task.AsNoTracking()
                         where p.Id == id
                         select p;
            // If no row matches, Data is null and the result still carries no error message.
            var task = result.FirstOrDefault();
            return new NormalResult<Models.Task> { Data = task };
        }
        #endregion

        #region AddTask
        /// <summary>
        /// 添加一个Task
        /// </summary>
        /// <param name="task">Task实体</param>
        /// <returns>NormalResult</returns>
        internal NormalResult AddTask(Models.Task task)
        {
            // Id and CreateTime are overwritten on the caller's object before the duplicate check,
            // so they change even when the add is rejected.
            task.Id = Guid.NewGuid();
            task.CreateTime = DateTime.Now;
            // The name check ignores Removed, so a soft-deleted task with the same name in the
            // same domain also blocks the add.
            if (_entities.Task.Any(p => p.DomainId == task.DomainId && p.Name == task.Name))
            {
                return new NormalResult("已经存在相同名称的Task数据");
            }
            else
            {
                _entities.Task.Add(task);
                _entities.SaveChanges();
                return new NormalResult();
            }
        }
        #endregion

        #region UpdateTask
        /// <summary>
        /// 更新一个Task
        /// </summary>
        /// <param name="task">Task实体</param>
        /// <returns>NormalResult</returns>
        internal NormalResult UpdateTask(Models.Task task)
        {
            // Excluding the task's own Id lets a task keep its current name. This check runs
            // before the existence check, so an unknown Id with a clashing name gets the duplicate
            // message.
            var exist = _entities.Task.Any(p => p.DomainId == task.DomainId && p.Name == task.Name && p.Id != task.Id);
            if (exist)
            {
                return new NormalResult("已经存在相同名称的Task数据");
            }
            // The entity is loaded with tracking so that the copied values below are picked up by
            // SaveChanges.
            var updateTarget = _entities.Task.FirstOrDefault(p => p.Id == task.Id);
            if (updateTarget == null)
            {
                return new NormalResult("没有找到指定的Task数据");
            }
            else
            {
                // Copies the incoming task's values onto the tracked entity, leaving the Id and
                // Password properties out.
                MelverixMapper.SetValuesWithoutProperties(task, updateTarget, new string[] { "Id", "Password" }, true);

                _entities.SaveChanges();
                return new NormalResult();
            }
        }
        #endregion

        #region RemoveTask
        /// <summary>
        /// 删除一个Task
        /// </summary>
        /// <param name="id">Task的Id</param>
        /// <returns>NormalResult</returns>
        internal NormalResult RemoveTask(Guid id)
        {
            var target = _entities.Task.FirstOrDefault(p => p.Id == id);
            if (target != null)
            {
                // Soft delete: the row stays in the table and GetTaskList hides it unless
                // includeDeleted is set.
                target.Removed = true;
                _entities.SaveChanges();
            }
            // An unknown Id also returns success, so repeated calls are harmless.
            return new NormalResult();
        }
        #endregion

        #region RestoreTask
        /// <summary>
        /// 恢复一个已删除的Task
        /// </summary>
        /// <param name="id">Task的Id</param>
        /// <returns>NormalResult</returns>
        internal NormalResult RestoreTask(Guid id)
        {
            var target = _entities.Task.FirstOrDefault(p => p.Id == id);
            if (target != null)
            {
                // An unknown Id is ignored here as well, and a task that is not removed is simply
                // saved unchanged.
                target.Removed = false;
                _entities.SaveChanges();
            }
            return new NormalResult();
        }
        #endregion

        #region GetTaskList
        /// <summary>
        /// 获取Task列表
        /// </summary>
        /// <param name="args">参数</param>
        /// <returns>GetListDataResult</returns>
        internal NormalResult<GetListDataResult<Models.Task>> GetTaskList(GetListDataArgs args)
        {
            var result = new GetListDataResult<Models.Task>();
            IQueryable<Models.Task> queryable = _entities.Task.AsNoTracking();

            // domainId is required, so a list never spans domains.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<Models.Task>>("缺少domainId参数");
            }

            var domainId = args.Parameters.GetGuidValue("domainId");
            queryable = queryable.Where(p => p.DomainId == domainId);

            // Deleted tasks are left out by default, and only an explicit includeDeleted value can
            // bring them back.
            var includeDeleted = false;
            if (!args.Parameters.IsNullOrEmpty("includeDeleted"))
            {
                includeDeleted = args.Parameters.GetBoolValue("includeDeleted");
            }

            if (!includeDeleted)
            {
                queryable = queryable.Where(p => p.Removed == false);
            }

            if (!args.Parameters.IsNullOrEmpty("keyword"))
            {
                var keyword = args.Parameters.GetValue<string>("keyword");
                // Contains matches a substring of Name. For example, the keyword "任务" matches both
                // "开发任务" and "任务协调".
                queryable = queryable.Where(p => p.Name.Contains(keyword));
            }

            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The count is taken after all filters and before paging, so TotalCount is the full
            // number of matches, not the size of the page.
            var recordCount = queryable.Count();
            result.PagingInfo.UpdateTotalCount(recordCount);
            if (!string.IsNullOrEmpty(args.OrderBy))
            {
                // OrderBy takes the caller's string as a System.Linq.Dynamic.Core expression, and
                // only members of Task, each with an optional direction, pass. Without an OrderBy
                // string the page comes back in whatever order the database returns.
                if (!WeeklyReportManager.IsOrderByValid<Models.Task>(args.OrderBy))
                    return new NormalResult<GetListDataResult<Models.Task>>("排序参数不正确");
                queryable = queryable.OrderBy(args.OrderBy);
            }
            // The page is 1-based. For example, CurrentPage 3 with PageSize 20 skips 40 rows and
            // takes the next 20.
            result.Data = queryable.Skip((result.PagingInfo.CurrentPage - 1) * result.PagingInfo.PageSize).Take(result.PagingInfo.PageSize).ToList();
            return new NormalResult<GetListDataResult<Models.Task>> { Data = result };
        }
        #endregion

        /// <summary>
        /// 新增默认Task数据
        /// </summary>
        /// <param name="domainId">域Id</param>
        /// <returns>NormalResult</returns>
        internal NormalResult SeedTasks(Guid domainId)
        {
            // Unlike AddTask, this does not set Id and does not check for duplicate names. Calling
            // it twice for the same domain adds the three names again.
            _entities.Task.Add(new Melverix.WeeklyReport3.Models.Task()
            {
                DomainId = domainId,
                Name = "开发任务",
                CreateTime = DateTime.Now
            });
            _entities.Task.Add(new Melverix.WeeklyReport3.Models.Task()
            {
                DomainId = domainId,
                Name = "问题处理",
                CreateTime = DateTime.Now
            });
            _entities.Task.Add(new Melverix.WeeklyReport3.Models.Task()
            {
                DomainId = domainId,
                Name = "任务协调",
                CreateTime = DateTime.Now
            });
            // All three inserts are sent in a single SaveChanges call.
            _entities.SaveChanges();
            return new NormalResult();
        }

        #region dataMembers
        /// <summary>
        /// These fields are set once by the constructor. _entities is shared by every method, so
        /// changes tracked by one call are saved by any later SaveChanges on the same context.
        /// </summary>
        private readonly IMemoryCache _cachingService;
        private readonly AppSettings _setting;
        private readonly Entities _entities;
        #endregion
    }
}
