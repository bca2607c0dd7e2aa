/*
 * Reads domains and their settings from the Entities context. It creates a new domain together
 * with its root organization, first admin user and settings row in one SaveChanges. Reads use
 * AsNoTracking, so the entities they return are detached, and changes made to them are not saved
 * by this context.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;

namespace Melverix.WeeklyReport3.Core
{
    /// <summary>
    /// 域管理器
    /// </summary>
    public class DomainManager
    {
        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="settings">全局配置</param>
        /// <param name="entities">数据库实体</param>
        /// <param name="cachingService">缓存服务</param>
        public DomainManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService)
        {
            this._setting = settings.Value;
            this._entities = entities;
            this._cachingService = cachingService;
        }
        #endregion

        #region GetDomain
        /// <summary>
        /// 获取一个指定Id的域，不存在时Data为null
        /// </summary>
        /// <param name="id">域Id</param>
        /// <returns>Domain</returns>
        internal NormalResult<Domain> GetDomain(Guid id)
        {
            // Returns success even for an unknown id; callers must test Data for null.
            return new NormalResult<Domain> { Data = _entities.Domain.AsNoTracking().FirstOrDefault(p => p.Id == id) };
        }
        #endregion

        #region CreateDomain
        /// <summary>
        /// 创建域：域、根组织、管理员和设置
        /// </summary>
        /// <param name="args">参数</param>
        /// <returns>新域的Id</returns>
        internal NormalResult<Guid> CreateDomain(CreateDomainArgs args)
        {
            // Login finds accounts without a domain, so an account must be unique across all domains.
            if (_entities.User.Any(p => p.Account == args.Account))
            {
                // Nothing has been added to the context when this return happens, so a rejected
                // request leaves no pending changes.
                return new NormalResult<Guid>("已经存在相同的账号");
            }
            // A caller-supplied DomainId is kept; otherwise a new Guid is generated. The domain
            // and the admin user take their contact fields from the same arguments.
            var domain = new Domain
            {
                Id = args.DomainId ?? Guid.NewGuid(),
                ContactPerson = args.Name,
                Email = args.Email,
                Cellphone = args.Cellphone,
                CreateTime = DateTime.Now
            };
            var rootOrganization = new Organization
            {
                DomainId = domain.Id,
                Name = args.RootOrganizationName
            };
            // The root's IdPath is just its own Id, read from the new object before it is added to
            // the context.
            rootOrganization.IdPath = rootOrganization.Id.ToString();
            _entities.Domain.Add(domain);
            _entities.Organization.Add(rootOrganization);
            _entities.User.Add(new User
            {
                DomainId = domain.Id,
                OrganizationId = rootOrganization.Id,
                Account = args.Account,
                Password = args.Password,
                Name = args.Name,
                Email = args.Email,
                Cellphone = args.Cellphone,
                DomainAdmin = true,
                CreateTime = DateTime.Now
            });
            _entities.Settings.Add(new Settings { DomainId = domain.Id, WeeklyReportPostCondition = 0 });
            // One SaveChanges writes the domain, organization, user and settings together, so the
            // four rows are saved as a unit.
            _entities.SaveChanges();
            return new NormalResult<Guid> { Data = domain.Id };
        }
        #endregion

        #region GetSettings
        /// <summary>
        /// 获取域的设置
        /// </summary>
        /// <param name="domainId">域Id</param>
        /// <returns>Settings</returns>
        internal NormalResult<Settings> GetSettings(Guid domainId)
        {
            return new NormalResult<Settings> { Data = _entities.Settings.AsNoTracking().FirstOrDefault(p => p.DomainId == domainId) };
        }

        /// <summary>
        /// 获取域的设置
        /// </summary>
        /// <param name="domainId">域Id</param>
        /// <returns>Settings</returns>
        internal async System.Threading.Tasks.Task<NormalResult<Settings>> GetSettingsAsync(Guid domainId)
        {
            // Runs the synchronous query on a thread-pool thread through Task.Run, using the same
            // Entities instance as GetSettings.
            return await System.Threading.Tasks.Task.Run(() => this.GetSettings(domainId));
        }
        #endregion

        #region dataMembers
        private readonly IMemoryCache _cachingService;
        private readonly AppSettings _setting;
        private readonly Entities _entities;
        #endregion
    }
}
