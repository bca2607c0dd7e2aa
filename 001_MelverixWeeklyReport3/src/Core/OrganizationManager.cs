/*
 * Manages a per-domain tree of organization units through the injected EF Core context: single and
 * root lookups, adding and editing units, soft delete and restore, a paged one-level list, and a
 * nested tree load. Each unit's IdPath is its ancestors' ids from the root down, then its own id,
 * joined by commas. Add and Update build this path from the parent's stored path, and Update also
 * rewrites the paths of every descendant. Each method ends in a single SaveChanges on the same
 * context, so a method's edits are written together.
 */
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melverix.WeeklyReport3.Infrastructure;
using Microsoft.Extensions.Caching.Memory;
using Melverix.WeeklyReport3.Api;
using System.Linq.Dynamic.Core;

namespace Melverix.WeeklyReport3.Core
{
    /// <summary>
    /// 组织架构
    /// </summary>
    public class OrganizationManager
    {
        private readonly IMemoryCache _cachingService;
        private readonly AppSettings _settings;
        private readonly Entities _dbContext;
        private readonly ServerStatus _serverStatus;

        /// <summary>
        /// 構造方法 
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="entities"></param>
        /// <param name="cachingService"></param>
        /// <param name="serverStatus"></param>
        public OrganizationManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService, ServerStatus serverStatus)
        {
            _settings = settings.Value;
            _dbContext = entities;
            _cachingService = cachingService;
            _serverStatus = serverStatus;
        }

        /// <summary>
        /// 根据分支Id获取分支数据。
        /// </summary>
        /// <param name="id">数据id</param>
        /// <returns></returns>
        internal NormalResult<Organization> GetOrganizationById(Guid id)
        {
            // The query is untracked, so edits to the returned entity are not saved by a later
            // SaveChanges; Data is null when no row has this id.
            return new NormalResult<Organization>()
            {
                Data = this._dbContext.Organization.AsNoTracking().FirstOrDefault(c => c.Id == id)
            };
        }

        /// <summary>
        /// 获取域下第一层级组织
        /// </summary>
        /// <param name="domainId"></param>
        /// <returns></returns>
        internal async Task<NormalResult<Organization>> GetOrganizationByDomainAsync(Guid domainId)
        {
            // Runs the synchronous root lookup on a thread-pool thread and awaits it, using the
            // same context as every other method.
            return await System.Threading.Tasks.Task.Run(() => this.GetRootOrganizationByDomain(domainId));
        }

        /// <summary>
        /// 获取域下第一层级组织
        /// </summary>
        /// <param name="domainId"></param>
        /// <returns></returns>
        internal NormalResult<Organization> GetRootOrganizationByDomain(Guid domainId)
        {
            // A root is a unit with no ParentId; if a domain holds several, FirstOrDefault without
            // an ordering returns whichever the database gives first.
            return new NormalResult<Organization>()
            {
                Data = this._dbContext.Organization.AsNoTracking().FirstOrDefault(c => c.DomainId == domainId && !c.ParentId.HasValue)
            };
        }

        /// <summary>
        /// 添加分支。
        /// </summary>
        /// <param name="organization">需添加的数据。</param>
        /// <returns></returns>
        internal NormalResult AddOrganization(Organization organization)
        {
            // The id is set first because the IdPath built below ends with it.
            organization.Id = Guid.NewGuid();
            // Names must be unique among live siblings in one domain; removed units are ignored,
            // so a deleted unit's name can be reused.
            if (this._dbContext.Organization.Any(c => c.DomainId == organization.DomainId && c.ParentId == organization.ParentId && c.Removed == false && c.Name == organization.Name))
            {
                return new NormalResult(ResultCode.Fail, "该父级下已存在此部门组织");
            }
            if (organization.ParentId.HasValue)
            {
                // The parent is looked up by id alone; its domain and Removed flag are not
                // checked.
                Organization parentOrg = this._dbContext.Organization.FirstOrDefault(c => c.Id == organization.ParentId.Value);
                if (parentOrg == null)
                {
                    return new NormalResult(ResultCode.Fail, "未查询到选择的父节点组织信息，请刷新页面后重试");
                }
                // Example: parent IdPath "A,B" and new id C give "A,B,C".
                organization.IdPath = parentOrg.IdPath + "," + organization.Id;
            }
            else
            {
                // A root's path is only its own id.
                organization.IdPath = organization.Id.ToString();
            }
            this._dbContext.Organization.Add(organization);
            _dbContext.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 保存分支。
        /// </summary>
        /// <param name="organization">需保存的新数据。</param>
        /// <returns></returns>
        internal NormalResult UpdateOrganization(Organization organization)
        {
            // Same sibling-name rule as AddOrganization, except the unit being edited does not
            // count as its own duplicate.
            if (this._dbContext.Organization.Any(c => c.DomainId == organization.DomainId && c.ParentId == organization.ParentId && c.Removed == false && c.Name == organization.Name && c.Id != organization.Id))
            {
                return new NormalResult(ResultCode.Fail, "该父级下已存在此部门组织");
            }
            if (organization.ParentId.HasValue)
            {
                Organization parentOrg = this._dbContext.Organization.FirstOrDefault(c => c.Id == organization.ParentId.Value);
                if (parentOrg == null)
                {
                    return new NormalResult(ResultCode.Fail, "未查询到选择的父节点组织信息，请刷新页面后重试");
                }
                // The path is rebuilt from the parent's current IdPath, so a unit moved to another
                // parent gets the new ancestors; its descendants' paths follow below.
                organization.IdPath = parentOrg.IdPath + "," + organization.Id.ToString();
            }
            else
            {
                organization.IdPath = organization.Id.ToString();
            }
            // The new IdPath is computed before the stored row is read, so both the old and new
            // paths are available for rewriting descendants.
            Organization oldData = this._dbContext.Organization.FirstOrDefault(c => c.Id == organization.Id);
            if (oldData == null)
            {
                return new NormalResult(ResultCode.Fail, "未查询要编辑的数据");
            }
            // Kept before the mapper call, which is given the tracked row and could change its
            // IdPath.
            var oldIdPath = oldData.IdPath;
            // Id and DomainId are passed by name to the mapper. The incoming object is never
            // attached, so SaveChanges writes only changes on the tracked oldData and the
            // descendants.
            MelverixMapper.SetValuesWithoutProperties(organization, oldData, new string[]{ "Id", "DomainId"}, true);
            // Every descendant's IdPath starts with the old path, which is swapped for the new one.
            foreach (var descendant in this._dbContext.Organization.Where(c => c.IdPath.StartsWith(oldIdPath + ",")).ToList())
            {
                // Example: old path "A,B", new path "X,B", descendant "A,B,C,D"; the substring
                // after the old length is ",C,D", giving "X,B,C,D". The trailing comma in the
                // filter keeps the unit itself out of the loop.
                descendant.IdPath = organization.IdPath + descendant.IdPath.Substring(oldIdPath.Length);
            }
            // The unit and all rewritten descendants are saved in one call.
            _dbContext.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 删除一个分支（逻辑删除）。
        /// </summary>
        /// <param name="id">分支id。</param>
        /// <returns></returns>
        internal NormalResult DeleteOrganization(Guid id)
        {
            // Soft delete: only this unit is flagged, not its children, and an unknown id still
            // returns success.
            Organization organization = _dbContext.Organization.FirstOrDefault(c => c.Id == id);
            if (organization != null)
            {
                // Roots are refused so a domain keeps its top unit.
                if (!organization.ParentId.HasValue) { return new NormalResult(ResultCode.Fail, "根节点组织不能删除"); }
                organization.Removed = true;
                _dbContext.SaveChanges();
            }
            return new NormalResult();
        }

        /// <summary>
        /// 恢复一个已删除的分支。
        /// </summary>
        /// <param name="id">分支id。</param>
        /// <returns></returns>
        internal NormalResult RestoreOrganization(Guid id)
        {
            // Clears the flag without repeating the sibling-name check, and returns success for an
            // unknown id.
            Organization organization = _dbContext.Organization.FirstOrDefault(c => c.Id == id);
            if (organization != null)
            {
                organization.Removed = false;
                _dbContext.SaveChanges();
            }
            return new NormalResult();
        }

        /// <summary>
        /// 获取所有分支。
        /// </summary>
        /// <param name="args">请求参数。</param>
        /// <returns></returns>
        internal NormalResult<GetListDataResult<Organization>> GetOrganizationList(GetListDataArgs args)
        {
            GetListDataResult<Organization> result = new GetListDataResult<Organization>();
            IQueryable<Organization> query = _dbContext.Organization.AsNoTracking();
            // A domain id is required; without it the call fails with no message.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<Organization>>(ResultCode.Fail);
            }
            Guid domainId = args.Parameters.GetGuidValue("domainId");
            query = query.Where(c => c.DomainId == domainId);
            // Removed units are excluded unless the "Removed" parameter is given and true.
            bool removed = false;
            if (!args.Parameters.IsNullOrEmpty("Removed"))
            {
                removed = args.Parameters.GetBoolValue("Removed");
            }
            if (!removed)
            {
                query = query.Where(c => c.Removed == false);
            }
            // With no parentId only roots are listed, so callers browse the tree one level per
            // request.
            if (!args.Parameters.IsNullOrEmpty("parentId"))
            {
                Guid parentId = args.Parameters.GetGuidValue("parentId");
                query = query.Where(c => c.ParentId == parentId);
            }
            else
            {
                query = query.Where(c => c.ParentId.HasValue == false);
            }
            if (!args.Parameters.IsNullOrEmpty("keyword"))
            {
                string keyword = args.Parameters.GetValue<string>("keyword");
                query = query.Where(c => c.Name.Contains(keyword));
            }
            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // Counted after filtering but before ordering and paging, so the total covers every
            // matching row.
            var count = query.Count();
            result.PagingInfo.UpdateTotalCount(count);
            if (!string.IsNullOrEmpty(args.OrderBy))
            {
                // The order string is checked before Dynamic LINQ parses it as an expression; with
                // no OrderBy, paging runs without an explicit order.
                if (!WeeklyReportManager.IsOrderByValid<Organization>(args.OrderBy))
                    return new NormalResult<GetListDataResult<Organization>>("排序参数不正确");
                query = query.OrderBy(args.OrderBy);
            }
            // CurrentPage is treated as 1-based: page 3 with PageSize 20 skips 40 rows and takes
            // 20.
            result.Data = query.Skip((result.PagingInfo.CurrentPage - 1) * result.PagingInfo.PageSize).Take(result.PagingInfo.PageSize).ToList();
            return new NormalResult<GetListDataResult<Organization>>
            {
                Data = result
            };
        }

        /// <summary>
        /// 获取分支树。
        /// </summary>
        /// <param name="domainId">域id。</param>
        /// <param name="organizationId">起始分支id，为空时取根节点。</param>
        /// <param name="removed">是否包含已删除的分支。</param>
        /// <returns></returns>
        internal NormalResult<List<Organization>> GetOrganizationTree(Guid domainId, Guid? organizationId, bool? removed)
        {
            // This query is tracked, and Include loads only the direct Children of the matched
            // units.
            IQueryable<Organization> query = this._dbContext.Organization.Include(c => c.Children).Where(c => c.DomainId == domainId).OrderBy(c => c.NumericalOrder);
            // A null or false removed excludes removed units, both here and at every level below.
            if (!removed.HasValue || !removed.Value)
            {
                query = query.Where(c => c.Removed == false);
            }
            // A given organizationId picks one starting unit; otherwise the domain's roots are
            // returned.
            if (organizationId.HasValue)
            {
                query = query.Where(c => c.Id == organizationId.Value);
            }
            else
            {
                query = query.Where(c => c.ParentId.HasValue == false);
            }
            List<Organization> result = query.ToList();
            foreach (var organization in result)
            {
                // Sorting and filtering run in memory and replace each loaded Children collection.
                IQueryable<Organization> children = organization.Children.OrderBy(c => c.NumericalOrder).AsQueryable();
                if (!removed.HasValue || !removed.Value)
                {
                    children = children.Where(c => c.Removed == false);
                }
                organization.Children = children.ToList();
                foreach (var child in organization.Children)
                {
                    // Checked for null because nothing in this method loads the level below
                    // Children.
                    if (child.Children != null)
                    {
                        // removed == true is false when removed is null, so null hides removed
                        // units like false does.
                        child.Children = child.Children.Where(c => removed == true || !c.Removed).OrderBy(c => c.NumericalOrder).ToList();
                        foreach (var grandChild in child.Children)
                        {
                            SortAndFilterChildren(_dbContext, grandChild, removed);
                        }
                    }
                }
            }
            // result is replaced by a second run of the same query.
            result = query.ToList();
            return new NormalResult<List<Organization>>
            {
                Data = result
            };
        }

        /// <summary>
        /// Recursively sorts each unit's Children by NumericalOrder, drops removed ones unless
        /// removed is true, and stops at a null Children.
        /// </summary>
        private void SortAndFilterChildren(Entities _dbContext, Organization organization, bool? removed)
        {
            if (organization.Children == null)
            {
                return;
            }
            // Recursion depth equals the depth of the loaded tree below the grandchildren.
            IQueryable<Organization> query = organization.Children.AsQueryable().OrderBy(c => c.NumericalOrder);
            if (!removed.HasValue || !removed.Value)
            {
                query = query.Where(c => !c.Removed);
            }
            organization.Children = query.ToList();
            foreach (var child in organization.Children)
            {
                SortAndFilterChildren(_dbContext, child, removed);
            }
        }
    }
}
