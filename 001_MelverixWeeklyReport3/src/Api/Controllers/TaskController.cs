/*
 * Exposes planned-work tasks as POST endpoints over TaskManager, using AutoMapper to convert
 * between TaskInDto or TaskOutDto and Models.Task. Reads return the manager's message on failure
 * and the mapped DTO on success. Create and update map the request, replace DomainId with the
 * caller's from the base class's UserContext, and return the manager's result. Remove and recover
 * forward only the id, and the list endpoint adds the caller's DomainId to the search parameters
 * before paging. The entity is written as Models.Task because System.Threading.Tasks is also
 * imported and has its own Task type.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Mvc;
using Melverix.WeeklyReport3.Infrastructure;
using Microsoft.AspNetCore.Authorization;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Api.Control;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    /// <summary>
    /// 计划工作相关服务
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class TaskController : WeeklyReportControllerBase
    {
        readonly IMapper _mapper;
        readonly TaskManager _taskManager;

        public TaskController(IMapper mapper, TaskManager taskManager)
        {
            _mapper = mapper;
            _taskManager = taskManager;
        }


        /// <summary>
        /// 取计划工作模型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("GetTask")]
        public NormalResult<TaskOutDto> GetTask(Guid id)
        {
            // On failure the manager's message is returned and Data is left unset.
            NormalResult<Models.Task> getResult = _taskManager.GetTaskById(id);
            if (!getResult.Successful)
            {
                return new NormalResult<TaskOutDto>(getResult.Message);
            }

            return new NormalResult<TaskOutDto>()
            {
                Data = _mapper.Map<Models.Task, TaskOutDto>(getResult.Data)
            };
        }

        /// <summary>
        /// 创建计划工作
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("CreateTask")]
        public NormalResult CreateTask(TaskInDto args)
        {
            // Create and update share TaskInDto; DomainId is set after mapping, so the caller's
            // domain replaces whatever the mapping produced.
            Models.Task entity = _mapper.Map<Models.Task>(args);
            entity.DomainId = UserContext.User.DomainId;
            // The manager's NormalResult is returned directly, so its success flag and message
            // reach the client unchanged.
            return _taskManager.AddTask(entity);
        }

        /// <summary>
        /// 更新计划工作
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("UpdateTask")]
        public NormalResult UpdateTask(TaskInDto args)
        {
            Models.Task entity = _mapper.Map<Models.Task>(args);
            entity.DomainId = UserContext.User.DomainId;
            // This uses the same domain stamping as CreateTask, so this endpoint always hands the
            // manager the caller's DomainId.
            return _taskManager.UpdateTask(entity);
        }

        /// <summary>
        /// 移除计划工作
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("RemoveTask")]
        public NormalResult RemoveTask(Guid id)
        {
            // Only the id is forwarded; RecoverTask below reverses this through the manager.
            return _taskManager.RemoveTask(id);
        }

        /// <summary>
        /// 恢复计划工作
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("RecoverTask")]
        public NormalResult RecoverTask(Guid id)
        {
            // The route is RecoverTask while the manager method is RestoreTask; the id is the only
            // input.
            return _taskManager.RestoreTask(id);
        }

        /// <summary>
        /// 全部计划工作
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetTaskList")]
        public ActionResult<NormalResult<GetListDataResult<TaskOutDto>>> GetTaskList(GetListDataArgs args)
        {
            //注入DomainId
            args.Parameters.Add(nameof(TaskStringSearchEntity.DomainId), UserContext.User.DomainId);

            // args already holds the caller's DomainId entry, so the page is filtered to that
            // domain.
            NormalResult<GetListDataResult<Models.Task>> getResults = _taskManager.GetTaskList(args);
            if (getResults.Successful)
            {
                GetListDataResult<TaskOutDto> output = new GetListDataResult<TaskOutDto>();
                output.PagingInfo = getResults.Data.PagingInfo;
                // Paging info is copied unchanged and only the rows are mapped; a page of 20 tasks
                // becomes 20 TaskOutDto items in the same order.
                output.Data = _mapper.Map<List<Models.Task>, List<TaskOutDto>>(getResults.Data.Data);
                // The method's type is ActionResult<...>, and the NormalResult returned here
                // converts to it implicitly.
                return new NormalResult<GetListDataResult<TaskOutDto>>()
                {
                    Data = output
                };
            }

            // On failure only the manager's message is returned.
            return new NormalResult<GetListDataResult<TaskOutDto>>(getResults.Message);
        }


    }
}
