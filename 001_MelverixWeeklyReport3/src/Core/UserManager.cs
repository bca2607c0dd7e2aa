/*
 * Keeps user accounts in the Entities context: it adds and updates users, marks them removed or
 * restored, lists them a page at a time with filters, and changes or resets passwords. Reads use
 * AsNoTracking, while each write loads a tracked entity or adds a new one and calls SaveChanges
 * itself, so a successful write is committed before the method returns. Passwords are upper-cased
 * wherever they are stored or compared, so any new path that writes or matches a password must do
 * the same. Expected failures come back as a NormalResult carrying a message instead of an
 * exception.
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
    /// 用户管理器
    /// </summary>
    public class UserManager
    {
        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="settings">全局配置</param>
        /// <param name="entities">数据库实体</param>
        /// <param name="cachingService">缓存服务</param>
        public UserManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService)
        {
            this._setting = settings.Value;
            this._entities = entities;
            this._cachingService = cachingService;
        }
        #endregion

        #region Fetch
        /// <summary>
        /// 获取一个指定Id的用户，含机构和角色
        /// </summary>
        /// <param name="id">用户Id</param>
        /// <returns>User</returns>
        internal NormalResult<User> Fetch(Guid id)
        {
            // The organization and each role link with its role come back in one query; the entity
            // is not tracked, so changing it and saving through this context writes nothing.
            var user = _entities.User.AsNoTracking()
                .Include(p => p.Organization)
                .Include(p => p.RoleUser).ThenInclude(p => p.Role)
                .FirstOrDefault(p => p.Id == id);
            // A missing id still gives a successful result with null Data, so callers must check
            // Data themselves.
            return new NormalResult<User> { Data = user };
        }
        #endregion

        #region CreateUser
        /// <summary>
        /// 添加一个用户
        /// </summary>
        /// <param name="user">User实体</param>
        /// <returns>NormalResult</returns>
        internal NormalResult CreateUser(User user)
        {
            // Id and creation time are set here, overwriting whatever the caller sent.
            user.Id = Guid.NewGuid();
            user.CreateTime = DateTime.Now;
            // Login compares the upper-cased password it is given.
            user.Password = user.Password?.ToUpper();
            // Login finds accounts without a domain, so an account must be unique across all domains.
            if (_entities.User.Any(p => p.Account == user.Account))
            {
                return new NormalResult("已经存在相同的账号");
            }
            _entities.User.Add(user);
            _entities.SaveChanges();
            return new NormalResult();
        }
        #endregion

        #region UpdateUser
        /// <summary>
        /// 更新一个用户，密码和创建时间不变
        /// </summary>
        /// <param name="user">User实体</param>
        /// <returns>NormalResult</returns>
        internal NormalResult UpdateUser(User user)
        {
            // Only other users' accounts are checked, so saving a user with its own unchanged
            // account passes; like CreateUser, the check spans every domain.
            if (_entities.User.Any(p => p.Account == user.Account && p.Id != user.Id))
            {
                return new NormalResult("已经存在相同的账号");
            }
            // A tracked copy is loaded so that SaveChanges writes the values placed on it below.
            var updateTarget = _entities.User.FirstOrDefault(p => p.Id == user.Id);
            if (updateTarget == null)
            {
                return new NormalResult("没有找到指定的用户");
            }
            // Id, Password and CreateTime are passed as the excluded names, which is what keeps
            // those three columns as they were.
            MelverixMapper.SetValuesWithoutProperties(user, updateTarget, new string[] { "Id", "Password", "CreateTime" }, true);
            _entities.SaveChanges();
            return new NormalResult();
        }
        #endregion

        #region RemoveUser / RecoverUser
        /// <summary>
        /// 删除一个用户（逻辑删除）
        /// </summary>
        /// <param name="id">用户Id</param>
        /// <returns>NormalResult</returns>
        internal NormalResult RemoveUser(Guid id)
        {
            return SetRemoved(id, true);
        }

        /// <summary>
        /// 恢复一个已删除的用户
        /// </summary>
        /// <param name="id">用户Id</param>
        /// <returns>NormalResult</returns>
        internal NormalResult RecoverUser(Guid id)
        {
            return SetRemoved(id, false);
        }

        /// <summary>
        /// Shared by RemoveUser and RecoverUser: only the Removed flag changes and the row stays.
        /// An unknown id changes nothing and the call still reports success.
        /// </summary>
        private NormalResult SetRemoved(Guid id, bool removed)
        {
            var target = _entities.User.FirstOrDefault(p => p.Id == id);
            if (target != null)
            {
                target.Removed = removed;
                _entities.SaveChanges();
            }
            return new NormalResult();
        }
        #endregion

        #region GetUserList
        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <param name="args">参数</param>
        /// <returns>GetListDataResult</returns>
        internal NormalResult<GetListDataResult<User>> GetUserList(GetListDataArgs args)
        {
            var result = new GetListDataResult<User>();
            IQueryable<User> queryable = _entities.User.AsNoTracking().Include(p => p.Organization);

            // Every list is scoped to one domain; without domainId the call fails before any query
            // runs.
            if (args.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<User>>("缺少domainId参数");
            }
            var domainId = args.Parameters.GetGuidValue("domainId");
            queryable = queryable.Where(p => p.DomainId == domainId);

            // Removed users are left out unless Removed is given as true. bool.Parse accepts only
            // "true" or "false", in any letter case, so other text throws here.
            if (args.Parameters.IsNullOrEmpty("Removed") || !args.Parameters.GetBoolValue("Removed"))
            {
                queryable = queryable.Where(p => p.Removed == false);
            }
            if (!args.Parameters.IsNullOrEmpty("keyword"))
            {
                var keyword = args.Parameters.GetValue("keyword");
                queryable = queryable.Where(p => p.Name.Contains(keyword) || p.Account.Contains(keyword));
            }
            if (!args.Parameters.IsNullOrEmpty("organizationId"))
            {
                var organizationId = args.Parameters.GetGuidValue("organizationId");
                queryable = queryable.Where(p => p.OrganizationId == organizationId);
            }
            // Both names filter the same way, by substring of the organization's IdPath; if both
            // are given the conditions combine, so a user must match both.
            foreach (var name in new[] { "organizationIdPath", "organizationChildren" })
            {
                if (!args.Parameters.IsNullOrEmpty(name))
                {
                    var idPath = args.Parameters.GetValue(name);
                    queryable = queryable.Where(p => p.Organization.IdPath.Contains(idPath));
                }
            }

            result.PagingInfo = new ResultPagingInfo(args.PagingInfo);
            // The total is counted after filtering but before paging, so PageCount covers every
            // matching user, not only the page returned.
            result.PagingInfo.UpdateTotalCount(queryable.Count());
            if (!string.IsNullOrEmpty(args.OrderBy))
            {
                // The order text is checked before it reaches Dynamic LINQ, and a rejected value
                // fails the call. With no order given, no ordering is applied to the query.
                if (!WeeklyReportManager.IsOrderByValid<User>(args.OrderBy))
                    return new NormalResult<GetListDataResult<User>>("排序参数不正确");
                queryable = queryable.OrderBy(args.OrderBy);
            }
            // Pages start at 1: CurrentPage 3 with PageSize 20 skips 40 rows and takes the next
            // 20.
            result.Data = queryable.Skip((result.PagingInfo.CurrentPage - 1) * result.PagingInfo.PageSize).Take(result.PagingInfo.PageSize).ToList();
            return new NormalResult<GetListDataResult<User>> { Data = result };
        }
        #endregion

        #region GetAccountInfosByCellphone
        /// <summary>
        /// 获取手机号注册的账号，多个以逗号分隔
        /// </summary>
        /// <param name="cellphone">手机号</param>
        /// <returns>账号</returns>
        internal NormalResult<string> GetAccountInfosByCellphone(string cellphone)
        {
            // One phone number can own several accounts; all of them are returned joined by
            // commas, so two accounts give "a1,a2".
            var accounts = _entities.User.AsNoTracking().Where(p => p.Cellphone == cellphone).Select(p => p.Account).ToList();
            if (string.IsNullOrEmpty(cellphone) || accounts.Count == 0)
            {
                return new NormalResult<string>("该手机号没有注册的账号");
            }
            return new NormalResult<string> { Data = string.Join(",", accounts) };
        }
        #endregion

        #region UpdatePassword / ResetPassword
        /// <summary>
        /// 更改密码，旧密码须正确
        /// </summary>
        /// <param name="args">参数</param>
        /// <returns>NormalResult</returns>
        internal NormalResult UpdatePassword(UpdatePasswordArgs args)
        {
            // The stored password is upper-case, so the old one is upper-cased before matching;
            // the user id and password must both match one row.
            var oldPassword = args.OldPassword?.ToUpper();
            var user = _entities.User.FirstOrDefault(p => p.Id == args.UserId && p.Password == oldPassword);
            if (user == null || string.IsNullOrEmpty(args.NewPassword))
            {
                return new NormalResult("旧密码不正确");
            }
            user.Password = args.NewPassword.ToUpper();
            _entities.SaveChanges();
            return new NormalResult();
        }

        /// <summary>
        /// 以短信验证码重设密码
        /// </summary>
        /// <param name="args">参数</param>
        /// <returns>账号</returns>
        internal NormalResult<ResetPasswordResult> ResetPassword(ResetPasswordArgs args)
        {
            // All three inputs must be present before the code is checked with
            // SmsValidationService.
            if (string.IsNullOrEmpty(args.Cellphone) || string.IsNullOrEmpty(args.ValidationCode) || string.IsNullOrEmpty(args.NewPassword))
            {
                return new NormalResult<ResetPasswordResult>("手机号、验证码和新密码不能为空");
            }
            if (!SmsValidationService.CheckValidationCode(args.Cellphone, args.ValidationCode))
            {
                return new NormalResult<ResetPasswordResult>("验证码不正确");
            }
            // If several accounts share this phone number, only the first one found gets the new
            // password, and its account is the one returned.
            var user = _entities.User.FirstOrDefault(p => p.Cellphone == args.Cellphone);
            if (user == null)
            {
                return new NormalResult<ResetPasswordResult>("该手机号没有注册的账号");
            }
            user.Password = args.NewPassword.ToUpper();
            _entities.SaveChanges();
            return new NormalResult<ResetPasswordResult> { Data = new ResetPasswordResult { Account = user.Account } };
        }
        #endregion

        #region dataMembers
        private readonly IMemoryCache _cachingService;
        private readonly AppSettings _setting;
        /// <summary>
        /// SaveChanges on this context commits everything it tracks, not only the entity a method
        /// has just changed.
        /// </summary>
        private readonly Entities _entities;
        #endregion
    }
}
