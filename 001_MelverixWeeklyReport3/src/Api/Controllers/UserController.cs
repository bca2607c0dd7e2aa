/*
 * Exposes user operations as POST endpoints over UserManager, using AutoMapper to convert between
 * UserInDto and User and from User to the output DTOs. Single fetches return the manager's message
 * on failure and the mapped UserOutDto on success. Create and update map the request, overwrite
 * DomainId with the caller's from the base class's UserContext, and pass the entity to the
 * manager. Remove, recover, password change and the cellphone account lookup forward their
 * arguments unchanged. The list endpoint adds the caller's DomainId to the search parameters and
 * maps each row to the lighter UserInListDto.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Melverix.WeeklyReport3.Api.Control;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    /// <summary>
    /// 使用者相关服务
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class UserController : WeeklyReportControllerBase
    {
        /// <summary>
        /// Both are set once in the constructor and never reassigned.
        /// </summary>
        readonly IMapper _mapper;
        readonly UserManager _userManager;

        public UserController(IMapper mapper, UserManager userManager)
        {
            _mapper = mapper;
            _userManager = userManager;
        }

        /// <summary>
        /// 取使用者
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>        
        [HttpPost("GetUser")]
        public NormalResult<UserOutDto> GetUser(Guid id)
        {
            // The same Fetch is used by UserContextController.Login to load the signed-in user.
            NormalResult<User> result = _userManager.Fetch(id);
            if (!result.Successful)
                return new NormalResult<UserOutDto>(result.Message);

            // On success the entity is mapped to UserOutDto, the same DTO type that Login caches.
            return new NormalResult<UserOutDto>()
            {
                Data = _mapper.Map<User, UserOutDto>(result.Data)
            };
        }

        /// <summary>
        /// 透过电话号码取使用者账号
        /// </summary>
        /// <param name="cellphone"></param>
        /// <returns></returns>
        [HttpPost("GetAccountByCellphone")]
        [AllowAnonymous]
        public NormalResult<string> GetAccountByCellphone(string cellphone)
        {
            // This endpoint allows anonymous callers, and the manager's string result, including
            // its message on failure, is returned directly.
            return _userManager.GetAccountInfosByCellphone(cellphone);
        }

        /// <summary>
        /// 创建使用者
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("CreateUser")]
        public NormalResult CreateUser(UserInDto args)
        {
            // DomainId is set after mapping, so the new user takes the caller's domain whatever
            // the mapping produced.
            User entity = _mapper.Map<User>(args);
            entity.DomainId = UserContext.User.DomainId;
            return _userManager.CreateUser(entity);
        }

        /// <summary>
        /// 更新使用者
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("UpdateUser")]
        public NormalResult UpdateUser(UserInDto args)
        {
            // This uses the same stamping as CreateUser, so this endpoint always hands the manager
            // the caller's DomainId.
            User entity = _mapper.Map<User>(args);
            entity.DomainId = UserContext.User.DomainId;
            return _userManager.UpdateUser(entity);
        }

        /// <summary>
        /// 移除使用者
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("RemoveUser")]
        public NormalResult RemoveUser(Guid id)
        {
            // Only the id is forwarded; RecoverUser below reverses this through the manager.
            return _userManager.RemoveUser(id);
        }

        /// <summary>
        /// 恢复使用者
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("RecoverUser")]
        public NormalResult RecoverUser(Guid id)
        {
            return _userManager.RecoverUser(id);
        }

        /// <summary>
        /// 全部使用者
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetUserList")]
        public NormalResult<GetListDataResult<UserInListDto>> GetUserList(GetListDataArgs args)
        {
            //注入DomainId
            args.Parameters.Add(nameof(UserStringSearchEntity.DomainId), UserContext.User.DomainId);

            // args already holds the caller's DomainId entry, so the page is filtered to that
            // domain.
            NormalResult<GetListDataResult<User>> getResults = _userManager.GetUserList(args);
            if (getResults.Successful)
            {
                GetListDataResult<UserInListDto> output = new GetListDataResult<UserInListDto>();
                // Paging info is copied unchanged, so totals and page numbers describe the User
                // page that was fetched.
                output.PagingInfo = getResults.Data.PagingInfo;
                // Rows are mapped to UserInListDto rather than UserOutDto; a page of 15 users
                // becomes 15 items in the same order.
                output.Data = _mapper.Map<List<User>, List<UserInListDto>>(getResults.Data.Data);
                return new NormalResult<GetListDataResult<UserInListDto>>()
                {
                    Data = output
                };
            }

            // On failure only the manager's message is returned.
            return new NormalResult<GetListDataResult<UserInListDto>>(getResults.Message);
        }

        /// <summary>
        /// 更改密码
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("UpdatePassword")]
        public NormalResult UpdatePassword(UpdatePasswordArgs args)
        {
            // The whole UpdatePasswordArgs goes to the manager, with no caller identity or domain
            // added here.
            return _userManager.UpdatePassword(args);
        }
    }
}
