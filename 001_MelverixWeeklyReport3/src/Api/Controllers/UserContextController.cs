/*
 * Handles sign-in, sign-out and password reset. Login checks the credentials through
 * UserContextManager, then loads the full user and maps it. It caches the mapped user for one hour
 * under its id string, then fetches the domain's root organization and settings together. The
 * result bundles all of these with the configured web address into one UserLoginResult. Logout
 * ends the session named by the base class's Token. Login and ResetPassword accept anonymous
 * callers, which lets them be called before any session exists.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Melverix.WeeklyReport3.Api.Control;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models.Dto;
using System;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class UserContextController : WeeklyReportControllerBase
    {
        /// <summary>
        /// settings.Value is read once in the constructor, so later changes to the options are not
        /// seen by this instance.
        /// </summary>
        private readonly AppSettings _appSettings;
        readonly IMapper _mapper;
        readonly GlobalCachingService _cachingService;
        readonly UserContextManager _userContextManager;
        readonly UserManager _userManager;
        readonly OrganizationManager _organizationManager;
        readonly DomainManager _domainManager;

        public UserContextController(IOptions<AppSettings> settings, IMapper mapper, GlobalCachingService cachingService, UserContextManager userContextManager, UserManager userManager, OrganizationManager organizationManager, DomainManager domainManager)
        {
            _appSettings = settings.Value;
            _mapper = mapper;
            _cachingService = cachingService;
            _userContextManager = userContextManager;
            _userManager = userManager;
            _organizationManager = organizationManager;
            _domainManager = domainManager;
        }

        /// <summary>
        /// 使用者登入
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("Login")]
        [AllowAnonymous]
        public async System.Threading.Tasks.Task<NormalResult<UserLoginResult>> Login(UserLoginArgs args)
        {
            // If login fails, the method returns at once with Successful set to false and the
            // manager's message, before any user lookup or caching.
            var userInfo = _userContextManager.Login(args);
            if (!userInfo.Successful)
                return new NormalResult<UserLoginResult>()
                {
                    Successful = false,
                    Message = userInfo.Message
                };

            // The user id comes from the login result's context.
            var userResult = _userManager.Fetch(userInfo.Data.User.Id);
            var user = _mapper.Map<UserOutDto>(userResult.Data);
            // The cache key is the user id as a string, and the cached value is the mapped
            // UserOutDto with a one-hour TimeSpan.
            _cachingService.Set(user.Id.ToString(), user, TimeSpan.FromHours(1));

            // Both lookups are started before anything is awaited, so they run concurrently; each
            // uses the user's DomainId.
            var rootOrganizationTask = _organizationManager.GetOrganizationByDomainAsync(user.DomainId);
            var settingsTask = _domainManager.GetSettingsAsync(user.DomainId);

            // WhenAll finishes when both tasks are complete, so reading Result on the next lines
            // returns at once without blocking.
            await System.Threading.Tasks.Task.WhenAll(rootOrganizationTask, settingsTask);
            var rootOrganization = _mapper.Map<OrganizationOutDto>(rootOrganizationTask.Result.Data);
            var settings = _mapper.Map<SettingsDto>(settingsTask.Result.Data);

            // The context DTO is mapped from the login result, while User is the freshly fetched
            // and cached DTO.
            return new NormalResult<UserLoginResult>()
            {
                Data = new UserLoginResult()
                {
                    User = user,
                    UserContext = _mapper.Map<Infrastructure.UserContext, UserContextDto>(userInfo.Data),
                    RootOrganization = rootOrganization,
                    Settings = settings,
                    WebAddress = _appSettings.Environment.WebAddress
                }
            };
        }

        /// <summary>
        /// 使用者登出
        /// </summary>
        /// <returns></returns>

        [HttpPost("Logout")]
        public NormalResult Logout()
        {
            // The session keyed by the request's Token is removed, and a default NormalResult is
            // returned regardless of what the removal found.
            _userContextManager.RemoveSession(Token);
            return new NormalResult();
        }

        /// <summary>
        /// 重设密码
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("ResetPassword")]
        [AllowAnonymous]
        public NormalResult<ResetPasswordResult> ResetPassword(ResetPasswordArgs args)
        {
            // The manager's result, including ResetPasswordResult, is returned as is.
            return _userManager.ResetPassword(args);
        }
    }
}
