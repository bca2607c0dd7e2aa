/*
 * Manages roles directly through the Entities context: single-role lookups, creation and updates
 * with a per-domain unique-name check, replacement of a role's authorization rows, user
 * membership, and paged lists of roles and of a role's users. Each write method ends with one
 * SaveChanges call, and its early returns come before that call, so what one call queues is
 * written together. Rule failures found in code, such as a duplicate name or a missing record,
 * come back as NormalResult values carrying a message. The single-role lookups and the role page
 * read with AsNoTracking, so the entities they return are detached from the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using System.Linq.Dynamic.Core;


namespace Melverix.WeeklyReport3.Core
{
    public class RoleManager
    {
        private readonly IMemoryCache _cachingService;
        private readonly AppSettings _appSettings;
        private readonly Entities _entities;

        public RoleManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService)
        {
            _appSettings = settings.Value;
            _entities = entities;
            _cachingService = cachingService;
        }

        /// <summary>
        /// 通过编号获取指定的角色信息
        /// </summary>
        /// <param name="id">角色编号</param>
        /// <returns>角色信息</returns>
        internal NormalResult<Role> GetRoleWithAuthorizations(Guid id)
        {
            // Include loads the role's RoleAuthorization rows in the same query. An unknown id
            // gives a result whose Data is null, not a message.
            var data = _entities.Role.AsNoTracking().Include(n=>n.RoleAuthorization).FirstOrDefault(m => m.Id == id);
            return new NormalResult<Role> { Data = data };
        }

        /// <summary>
        /// 通过编号获取指定的角色（不含权限）
        /// </summary>
        /// <param name="id">角色编号</param>
        /// <returns>角色信息</returns>
        internal NormalResult<Role> FindRoleById(Guid id)
        {
            // This is the same lookup without Include, so this query does not load the
            // RoleAuthorization collection.
            var data = _entities.Role.AsNoTracking().FirstOrDefault(m => m.Id == id);
            return new NormalResult<Role> { Data = data };
        }


        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="role">数据实体</param>
        /// <returns>结果</returns>
        internal NormalResult<Guid> AddRoleWithAuthorizations(Role role)
        {
            // The id is assigned before the checks, so any Id the caller supplied is replaced. It
            // is also needed below to fill RoleId on each child.
            role.Id = Guid.NewGuid();
            // A null collection becomes an empty one, so the loop below needs no null check.
            if (role.RoleAuthorization == null)
            {
                role.RoleAuthorization = new List<RoleAuthorization>();
            }

            #region 检查是否虚拟域重复

            // Names are unique per DomainId only, so the same name in another domain passes. This
            // check runs before anything is added, so a duplicate leaves the context untouched.
            if (_entities.Role.Any(n =>
                n.DomainId == role.DomainId && n.Name == role.Name))
            {
                return new NormalResult<Guid>("已存在相同名称的角色了。");
            }

            #endregion

            // Each child gets a fresh Id and the parent's DomainId and RoleId, overwriting what
            // the caller sent, so every row belongs to the new role and its domain.
            foreach (var item in role.RoleAuthorization)
            {
                item.Id = Guid.NewGuid();
                item.DomainId = role.DomainId;
                item.RoleId = role.Id;
            }

            // Adding the role also adds the children reachable through RoleAuthorization, so one
            // SaveChanges inserts the role and its authorizations together.
            _entities.Role.Add(role);
            _entities.SaveChanges();


            return new NormalResult<Guid>() { Data = role.Id };
        }

        /// <summary>
        /// 直接添加
        /// </summary>
        /// <param name="role">数据实体</param>
        /// <returns>结果</returns>
        internal NormalResult<Guid> AddRole(Role role)
        {
            // Unlike AddRoleWithAuthorizations, child authorizations are not given ids, domain or
            // role id here.
            role.Id = Guid.NewGuid();

            #region 检查是否虚拟域重复

            if (_entities.Role.Any(n =>
                n.DomainId == role.DomainId && n.Name == role.Name))
            {
                return new NormalResult<Guid>("已存在相同名称的角色了。");
            }

            #endregion

            _entities.Role.Add(role);
            _entities.SaveChanges();

            return new NormalResult<Guid>() { Data = role.Id };
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="role">数据实体</param>
        /// <returns>结果</returns>
        internal NormalResult UpdateRoleWithAuthorizations(Role role)
        {
            #region 检查是否重复

            // The n.Id != role.Id clause stops a role from clashing with itself, so saving a role
            // under its unchanged name passes.
            if (_entities.Role.Any(n =>
                    n.DomainId == role.DomainId && n.Name == role.Name  && n.Id != role.Id ))
            {
                return new NormalResult("已存在相同名称的角色。");
            }

            #endregion

            // This load is tracked, unlike the getters, so the changes made to updateRole below
            // are what SaveChanges writes.
            Role updateRole = _entities.Role.Include(n => n.RoleAuthorization).FirstOrDefault(n => n.Id == role.Id);
            if (updateRole == null)
            {
                return new NormalResult("数据库中没有这个记录。");
            }
            // The incoming role only supplies values. The tracked updateRole is the entity that
            // gets saved.
            MelverixMapper.SetValuesSkipVirtual(role, updateRole);

            #region 修改父子级关系

            // The authorization list is replaced, not merged: every stored row is marked for
            // deletion and fresh rows are built from the input. For example, stored keys A and B
            // with input keys B and C give two deletions and two inserts, ending with B and C.
            if (updateRole.RoleAuthorization != null)
            {
                foreach (var item in updateRole.RoleAuthorization)
                {
                    _entities.RoleAuthorization.Remove(item);
                }

                updateRole.RoleAuthorization.Clear();
            }

            if (role.RoleAuthorization != null)
            {
                foreach (var item in role.RoleAuthorization)
                {
                    // Only AuthorizationKey is taken from each input item. Id, DomainId and RoleId
                    // come from the stored role, so the caller cannot move rows to another role or
                    // domain.
                    updateRole.RoleAuthorization.Add(new RoleAuthorization()
                    {
                        Id = Guid.NewGuid(),
                        DomainId = updateRole.DomainId,
                        RoleId = updateRole.Id,
                        AuthorizationKey = item.AuthorizationKey
                    });
                }
            }

            #endregion

            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 直接修改
        /// </summary>
        /// <param name="role">数据实体</param>
        /// <returns>结果</returns>
        internal NormalResult UpdateRole(Role role)
        {
            #region 检查是否重复

            if (_entities.Role.Any(n =>
                n.DomainId == role.DomainId && n.Name == role.Name && n.Id != role.Id))
            {
                return new NormalResult("已存在相同名称的角色。");
            }

            #endregion

            // There is no Include here, so authorizations are not loaded and this method leaves
            // them as stored.
            Role updateRole = _entities.Role.FirstOrDefault(n => n.Id == role.Id);
            if (updateRole == null)
            {
                return new NormalResult("数据库中没有这个记录。");
            }
            MelverixMapper.SetValuesSkipVirtual(role, updateRole);



            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 修改角色权限
        /// </summary>
        /// <param name="args">角色编号和权限集合</param>
        /// <returns>结果</returns>
        internal NormalResult UpdateRoleAuthorizations(UpdateRoleAuthorizationArgs args)
        {
            // No name check is made here because only the authorization rows change. The role's
            // own fields stay as stored.
            var updateRole =  _entities.Role.Include(n=>n.RoleAuthorization).FirstOrDefault(n => n.Id == args.RoleId);
            if (updateRole == null)
            {
                return new NormalResult("数据库中没有这个记录。");
            }

            if (updateRole.RoleAuthorization != null)
            {
                foreach (var item in updateRole.RoleAuthorization)
                {
                    _entities.RoleAuthorization.Remove(item);
                }

                updateRole.RoleAuthorization.Clear();
            }

            if (args.RoleAuthorization != null)
            {
                // This guard keeps the Add calls below working when the loaded role has no
                // collection.
                if (updateRole.RoleAuthorization == null)
                {
                    updateRole.RoleAuthorization=new List<RoleAuthorization>();
                }
                foreach (var item in args.RoleAuthorization)
                {
                    RoleAuthorization newItem = new RoleAuthorization()
                    {
                        DomainId = updateRole.DomainId,
                        RoleId = updateRole.Id,
                        AuthorizationKey = item.AuthorizationKey
                    };
                    // Each new row is added both to the DbSet and to the role's collection, so the
                    // context and the navigation agree before SaveChanges. For example, input keys
                    // X and Y on a role in domain D add two rows, both with DomainId D.
                    _entities.RoleAuthorization.Add(newItem);
                    updateRole.RoleAuthorization.Add(newItem);
                }
            }

            _entities.SaveChanges();
            return new NormalResult();
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id">需要删除的记录的编号</param>
        /// <returns>结果</returns>
        internal NormalResult DeleteRole(Guid id)
        {
            // A missing id is not an error: nothing is removed and a plain success result comes
            // back, so repeating the call is harmless.
            var item = _entities.Role.FirstOrDefault(m => m.Id == id);
            if (item != null)
            {
                _entities.Role.Remove(item);
                _entities.SaveChanges();
            }

            return new NormalResult();
        }

        internal NormalResult<GetListDataResult<Role>> GetRolePage(GetListDataArgs args)
        {
  
            var data = new GetListDataResult<Role>();

            #region 取得所有数据

            var query = _entities.Role.AsNoTracking();
            // domainId is required, and the filter below is always applied, so this page never
            // lists roles across domains.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<Role>>("domainId为空");
            }

            var domainId = args.Parameters.GetGuidValue("domainId");
            query = query.Where(n => n.DomainId == domainId);
            if (!args.Parameters.IsNullOrEmpty("keyword"))
            {
                var keyword = args.Parameters.GetValue<string>("keyword");
                // The keyword keeps only names that contain it. For example, "eader" matches
                // "Reader" and "Team leader".
                query = query.Where(n => n.Name.Contains(keyword));
            }

            data.PagingInfo = new ResultPagingInfo(args.PagingInfo);

            #endregion

            #region 合计总数

            // The total is counted on the filtered query before paging, so it covers every
            // matching role, not just the current page.
            var count = query.Count();
            data.PagingInfo.UpdateTotalCount(count);

            #endregion

            #region 从指定位置取出指定长度数据

            if (!string.IsNullOrEmpty(args.OrderBy))
            {
                // OrderBy takes a Dynamic LINQ string such as "Name desc". Only Role's member names,
                // each with an optional direction, pass; anything else is refused before parsing.
                if (!WeeklyReportManager.IsOrderByValid<Role>(args.OrderBy))
                    return new NormalResult<GetListDataResult<Role>>("排序参数不正确");
                query = query.OrderBy(args.OrderBy);
            }
            // The method skips (CurrentPage - 1) * PageSize rows, so page 3 with size 20 returns
            // rows 41 to 60. Without an OrderBy, the database decides the order of those rows.
            data.Data = query.Skip((data.PagingInfo.CurrentPage - 1) * data.PagingInfo.PageSize).Take(data.PagingInfo.PageSize).ToList();
            #endregion

            return new NormalResult<GetListDataResult<Role>>() { Data = data };
        }


        /// <summary>
        /// 将一组用户加入角色中
        /// </summary>
        /// <param name="domainId">虚拟域编号</param>
        /// <param name="args">角色编号和用户编号集合</param>
        /// <returns>结果</returns>
        internal NormalResult AddUsersToRole(Guid domainId, AddUserListToRoleArgs args)
        {
            // The role is loaded with its current members so that users already linked can be
            // skipped.
            var role = _entities.Role.Include(n => n.RoleUser).FirstOrDefault(n => n.Id == args.RoleId);
            if (role == null)
            {
                return new NormalResult("角色不存在。");
            }

            #region 合并角色和用户

            if (role.RoleUser == null)
            {
                role.RoleUser = new List<RoleUser>();
            }
            // A user already in the role is skipped, so sending an existing member again adds
            // nothing.
            foreach (var userId in args.UserIdArray)
            {
                var roleUser = role.RoleUser.FirstOrDefault(n => n.UserId == userId);
                if (roleUser == null)
                {
                    var user = _entities.User.FirstOrDefault(n => n.Id == userId);
                    // An unknown user id ends the call before SaveChanges runs, so the call saves
                    // none of its links.
                    if (user == null)
                    {
                        return new NormalResult("不存在编号为“" + userId + "”的用户。");
                    }
                    // The link takes its DomainId from the domainId argument, not from the role.
                    _entities.RoleUser.Add(new RoleUser()
                    {
                        DomainId = domainId,
                        UserId = userId,
                        RoleId = args.RoleId,
                        
                    });
                }
            }

            #endregion

            _entities.SaveChanges();

            return new NormalResult();
        }


        /// <summary>
        /// 将用户移出角色
        /// </summary>
        /// <param name="roleId">角色编号</param>
        /// <param name="userId">用户编号</param>
        /// <returns>结果</returns>
        internal NormalResult RemoveUserFromRole(Guid roleId,Guid userId)
        {
            // A missing role, or a role with no loaded members, returns success without any
            // changes.
            var role = _entities.Role.Include(n => n.RoleUser).FirstOrDefault(n => n.Id == roleId);
            if (role == null || role.RoleUser == null)
            {
                return new NormalResult();
            }
            var item = role.RoleUser.FirstOrDefault(u => u.UserId == userId);
            if (item!=null)
            {
                // SaveChanges acts on removal from the tracked collection. A user who is not a
                // member leaves nothing to save.
                role.RoleUser.Remove(item);
            }
            _entities.SaveChanges();

            return new NormalResult();
        }


        /// <summary>
        /// 分页获取角色中的用户
        /// </summary>
        /// <param name="args">查询参数（含角色编号）</param>
        /// <returns>用户列表</returns>
        internal NormalResult<GetListDataResult<User>> GetRoleUserPage(GetListDataArgs args)
        {

            var data = new GetListDataResult<User>();
            var roleId = args.Parameters.GetGuidValue("roleId");
            // The query goes through the RoleUser links for this role and projects each link to
            // its User, so the rows are the role's members.
            var query = _entities.RoleUser.Where(n => n.RoleId == roleId).Include(n => n.User).ThenInclude(n=>n.Organization).Select(n => n.User);


            data.PagingInfo = new ResultPagingInfo(args.PagingInfo);

            #region 合计总数

            // The count is taken before paging, so it gives the total number of members.
            var count = query.Count();
            data.PagingInfo.UpdateTotalCount(count);

            #endregion

            #region 从指定位置取出指定长度数据

            if (!string.IsNullOrEmpty(args.OrderBy))
            {
                // Sort names are checked against User's members because the projected rows are
                // users, not role links.
                if (!WeeklyReportManager.IsOrderByValid<User>(args.OrderBy))
                    return new NormalResult<GetListDataResult<User>>("排序参数不正确");
                query = query.OrderBy(args.OrderBy);
            }

            // The same paging formula applies here: page 1 with size 10 returns the first ten
            // members.
            data.Data = query.Skip((data.PagingInfo.CurrentPage - 1) * data.PagingInfo.PageSize).Take(data.PagingInfo.PageSize).ToList();
            #endregion

            return new NormalResult<GetListDataResult<User>>() { Data = data };
        }
    }
}
