/*
 * Exposes role operations as POST endpoints that forward to RoleManager and use AutoMapper to
 * convert between DTOs and the Role entity. Reads follow one pattern: fetch a NormalResult<Role>,
 * pass its Message through unchanged on failure, otherwise map Data into the output DTO. Create
 * and update map the incoming DTO to a Role, overwrite its DomainId with the caller's from the
 * base class's UserContext, and return the manager's result as is. The list endpoint adds that
 * DomainId to the search parameters before paging, so lists are limited to the caller's domain.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Mvc;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Api.Control;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    /// <summary>
    /// 角色相关服务
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class RoleController : WeeklyReportControllerBase
    {
        /// <summary>
        /// Both dependencies are injected once through the constructor and never reassigned.
        /// </summary>
        readonly IMapper _mapper;
        readonly RoleManager _roleManager;

        public RoleController(IMapper mapper, RoleManager roleManager)
        {
            _mapper = mapper;
            _roleManager = roleManager;
        }

        /// <summary>
        /// 取角色模型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("GetRole")]
        public NormalResult<RoleOutDto> GetRole(Guid id)
        {
            // GetRole and GetRoleBaseInfo make the same fetch, which loads the role with its
            // authorizations, and differ only in the DTO type the entity is mapped to.
            NormalResult<Role> fetchResult = _roleManager.GetRoleWithAuthorizations(id);
            if (!fetchResult.Successful)
            {
                // On failure only the message is carried over, and Data stays at its default
                // value.
                return new NormalResult<RoleOutDto>(fetchResult.Message);
            }

            return new NormalResult<RoleOutDto>()
            {
                Data = _mapper.Map<Role, RoleOutDto>(fetchResult.Data)
            };
        }

        /// <summary>
        /// 取角色基本资料
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("GetRoleBaseInfo")]
        public NormalResult<RoleBaseInfoOutDto> GetRoleBaseInfo(Guid id)
        {
            // The authorizations are loaded here too, even though this endpoint returns the
            // base-info DTO.
            NormalResult<Role> fetchResult = _roleManager.GetRoleWithAuthorizations(id);
            if (!fetchResult.Successful)
            {
                return new NormalResult<RoleBaseInfoOutDto>(fetchResult.Message);
            }

            return new NormalResult<RoleBaseInfoOutDto>()
            {
                Data = _mapper.Map<Role, RoleBaseInfoOutDto>(fetchResult.Data)
            };
        }

        /// <summary>
        /// 创建角色基本资料
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("CreateRoleBaseInfo")]
        public NormalResult<Guid> CreateRoleBaseInfo(RoleBaseInfoInDto args)
        {
            // DomainId is set after mapping, so the stored role takes the caller's domain whatever
            // the mapping produced.
            Role entity = _mapper.Map<Role>(args);
            entity.DomainId = UserContext.User.DomainId;
            // The new role's Guid is returned inside the manager's NormalResult<Guid> without
            // change.
            return _roleManager.AddRole(entity);
        }

        /// <summary>
        /// 更新角色基本资料
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("UpdateRoleBaseInfo")]
        public NormalResult UpdateRoleBaseInfo(RoleBaseInfoInDto args)
        {
            // The domain is stamped the same way as on create, so this endpoint always hands the
            // manager the caller's DomainId.
            Role entity = _mapper.Map<Role>(args);
            entity.DomainId = UserContext.User.DomainId;
            return _roleManager.UpdateRole(entity);
        }

        /// <summary>
        /// 更新角色权限
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("UpdateRoleAuthorization")]
        public NormalResult UpdateRoleAuthorization(UpdateRoleAuthorizationArgs args)
        {
            // Authorization changes go to the manager as received, with no mapping and no domain
            // stamping.
            return _roleManager.UpdateRoleAuthorizations(args);
        }

        /// <summary>
        /// 移除角色
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("RemoveRole")]
        public NormalResult RemoveRole(Guid id)
        {
            // Only the id is forwarded; any domain or existence check is left to the manager.
            return _roleManager.DeleteRole(id);
        }

        /// <summary>
        /// 取角色列表
        /// </summary>
        /// <returns></returns>
        [HttpPost("GetRoleList")]
        public NormalResult<GetListDataResult<RoleBaseInfoOutDto>> GetRoleList(GetListDataArgs args)
        {
            //注入domainId
            args.Parameters.Add(nameof(RoleStringSearchEntity.DomainId), UserContext.User.DomainId);

            // args now holds the caller's DomainId entry added above, so the page is filtered to
            // that domain.
            NormalResult<GetListDataResult<Role>> getResults = _roleManager.GetRolePage(args);
            if (getResults.Successful)
            {
                GetListDataResult<RoleBaseInfoOutDto> output = new GetListDataResult<RoleBaseInfoOutDto>();
                // Paging info is copied as is, so totals and page numbers describe the fetched
                // Role page; only the rows are converted.
                output.PagingInfo = getResults.Data.PagingInfo;
                // The whole list is mapped in one call; a page of 10 Role entities becomes 10
                // RoleBaseInfoOutDto items in the same order.
                output.Data = _mapper.Map<List<Role>, List<RoleBaseInfoOutDto>>(getResults.Data.Data);
                return new NormalResult<GetListDataResult<RoleBaseInfoOutDto>>()
                {
                    Data = output
                };
            }

            // On failure the manager's message is returned and no list data is set.
            return new NormalResult<GetListDataResult<RoleBaseInfoOutDto>>(getResults.Message);
        }

        /// <summary>
        /// 添加使用者清單到角色
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("AddUserListToRole")]
        public NormalResult AddUserListToRole(AddUserListToRoleArgs args)
        {
            // The caller's DomainId is passed with args so the manager has the domain when adding
            // the users.
            return _roleManager.AddUsersToRole(UserContext.User.DomainId, args);
        }

        /// <summary>
        /// 从角色中移除使用者
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        [HttpPost("RemoveUserFormRole")]
        public NormalResult RemoveUserFormRole(Guid roleId, Guid userId)
        {
            // Only the two ids are forwarded; unlike AddUserListToRole, the caller's domain is not
            // passed.
            return _roleManager.RemoveUserFromRole(roleId, userId);
        }
    }
}
