/*
 * Reports service health as plain text and sets up a fixed default domain once. Get builds a
 * multi-line status string from the ServerStatus checks and from whether the domain with the fixed
 * _domainId exists. Setup creates that domain, then seeds its dictionary, its task types and a
 * project with default tasks, in that order, passing each step the data returned by domain
 * creation. Setup stops at the first failing step and returns that step's message, and nothing in
 * it undoes the steps that already ran.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models.Dto;
using System;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    [Route("[controller]")]
    [ApiController]
    //测试接口健康的控制器
    public class StatusController : ControllerBase
    {
        private readonly IMapper _mapper;
        private readonly GlobalCachingService _cachingService;
        private ServerStatus _serverStatus;
        private readonly DomainManager _domainManager;
        private readonly DictionaryManager _dictionaryManager;
        private readonly TaskManager _taskManager;
        private readonly ProjectManager _projectManager;
        private readonly AppSettings _appSettings;
        /// <summary>
        /// Get and Setup both look up this same id, so this value alone decides whether setup
        /// counts as done.
        /// </summary>
        private Guid _domainId = Guid.Parse("E99DBFBC-9B40-4A75-BCB0-363BB0F0B314");

        public StatusController(
            IMapper mapper,
            GlobalCachingService cachingService,
            ServerStatus serverStatus,
            DomainManager domainManager,
            DictionaryManager dictionaryManager,
            TaskManager taskManager,
            ProjectManager projectManager,
            IOptions<AppSettings> settings
            )
        {
            _mapper = mapper;
            _cachingService = cachingService;
            _serverStatus = serverStatus;
            _domainManager = domainManager;
            _dictionaryManager = dictionaryManager;
            _taskManager = taskManager;
            _projectManager = projectManager;
            _appSettings = settings.Value;
        }

        [HttpGet]
        public string Get()
        {
            var html = new System.Text.StringBuilder();

            html.Append("接口服务（Melverix.WeeklyReport3.Api）运行正常。");
            html.Append(System.Environment.NewLine);
            html.Append("服务状态信息");
            html.Append(System.Environment.NewLine);
            html.Append("数据库");
            // The database line prints one of two fixed words from a boolean check, while the job
            // service line appends whatever GetJobServiceStatus returns.
            html.Append(_serverStatus.GetDatabaseStatus() ? "有效" : "无效");
            html.Append(System.Environment.NewLine);
            html.Append("后台作业服务程序");
            html.Append(_serverStatus.GetJobServiceStatus());
            html.Append(System.Environment.NewLine);
            html.Append("原型功能正确初始化");
            html.Append(System.Environment.NewLine);

            // The domain counts as present only when the lookup succeeded and returned data. A
            // successful lookup with null Data falls to the else branch, which points the caller
            // to the setup endpoint.
            var domain = _domainManager.GetDomain(_domainId);
            //检测是否已经完成了原型初始化
            if (domain.Successful && domain.Data != null)
            {
                html.Append("具有默认本地域");
                html.Append(System.Environment.NewLine);
            }
            else
            {
                html.Append("尚未初始化本地域，需要作如下请求：.../status/setup");
                html.Append(System.Environment.NewLine);
            }

            return html.ToString();
        }

        [HttpGet("Setup")]
        public string Setup()
        {
            //检测是否已经完成了原型初始化
            var domain = _domainManager.GetDomain(_domainId);
            // This guard makes repeated Setup calls harmless: once the domain exists, later calls
            // return the "already initialized" text without creating anything.
            if (domain.Successful && domain.Data != null)
            {
                return "已经完成初始化，无需要再次初始化";
            }

            // The domain reuses the fixed id with an "admin" account and a named root
            // organization; cellphone and email are left empty.
            var newDomain = new CreateDomainArgs
            {
                DomainId = _domainId,
                Account = "admin",
                Name = "管理员",
                Cellphone = "",
                Email = "",
                RootOrganizationName = "根组织结构"
            };
            // The password comes from AppSettings.AdminPassword and goes through
            // IOHelper.GetMD5HashFromString, so the args carry that result rather than the
            // configured text.
            newDomain.Password = IOHelper.GetMD5HashFromString(_appSettings.AdminPassword);

            // If domain creation fails, its message becomes the response body and none of the
            // seeding steps run.
            var createResult = _domainManager.CreateDomain(newDomain);
            if (!createResult.Successful)
            {
                return createResult.Message;
            }

            //尝试初始化字典项
            var dictionaryInitResult = _dictionaryManager.CreateDefaultDictionary(createResult.Data);
            if (!dictionaryInitResult.Successful)
            {
                return dictionaryInitResult.Message;
            }

            //尝试初始化任务类型项
            var taskTypeInitResult = _taskManager.SeedTasks(createResult.Data);
            if (!taskTypeInitResult.Successful)
            {
                return taskTypeInitResult.Message;
            }

            //尝试初始化项目字段项
            var projectFieldInitResult = _projectManager.CreateProjectWithDefaultTasks(createResult.Data);
            if (!projectFieldInitResult.Successful)
            {
                return projectFieldInitResult.Message;
            }

            // This line is reached only when all four steps succeed; any failure returns that
            // manager's message instead.
            return "初始化成功";
        }
    }
}
