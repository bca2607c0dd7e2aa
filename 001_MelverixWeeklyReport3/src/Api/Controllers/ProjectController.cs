/*
 * Serves POST endpoints under api/Project for projects, project tasks and project types, all
 * routed to one ProjectManager, with AutoMapper converting DTOs to entities and back. Every create
 * and update maps the inbound DTO, overwrites its DomainId with the signed-in user's domain, and
 * returns the manager's NormalResult unchanged. Single reads forward the manager's Message on
 * failure and otherwise map the entity to its OutDto. List endpoints add the caller's DomainId to
 * the query parameters, keep the manager's paging info and map only the items. Remove and recover
 * calls pass just the id through.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class ProjectController : WeeklyReportControllerBase
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// This single manager serves projects, tasks and types, and every endpoint below delegates
        /// to it.
        /// </summary>
        private readonly ProjectManager _projectManager;

        public ProjectController
            (IMapper mapper, ProjectManager projectManager)
        {

            _mapper = mapper;
            _projectManager = projectManager;
        }
        #region 项目List
        [HttpPost("GetProject")]
        public NormalResult<ProjectOutDto> GetProject(Guid id)
        {
            var result = _projectManager.GetProjectById(id);
            // A failed lookup returns only the manager's message; the mapper is not invoked, so no
            // partial ProjectOutDto is built.
            if (!result.Successful)
            {
                return new NormalResult<ProjectOutDto>(result.Message);
            }

            return new NormalResult<ProjectOutDto> { Data = _mapper.Map<Project, ProjectOutDto>(result.Data) };
        }
        #endregion

        [HttpPost("CreateProject")]
        public NormalResult CreateProject(ProjectInDto args)
        {
            var model = _mapper.Map<Project>(args);
            // DomainId is set after mapping, so the entity sent to the manager carries the
            // signed-in user's domain regardless of what the mapper filled in from args.
            model.DomainId = UserContext.User.DomainId;
            return _projectManager.AddProject(model);


        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("UpdateProject")]
        public NormalResult UpdateProject(ProjectInDto args)
        {
            var model = _mapper.Map<Project>(args);
            // Update stamps DomainId exactly as create does; the remaining fields come only from
            // the mapped DTO.
            model.DomainId = UserContext.User.DomainId;
            return _projectManager.UpdateProject(model);
        }
        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("RemoveProject")]
        public NormalResult RemoveProject(Guid id)
        {
            // The manager's result is returned as-is, and the call carries only the id, with no
            // domain information added here.
            return _projectManager.RemoveProject(id);

        }

        [HttpPost("RecoverProject")]
        public NormalResult RecoverProject(Guid id)
        {
            // This is the counterpart of RemoveProject and is routed to RestoreProject by id.
            return _projectManager.RestoreProject(id);

        }


        [HttpPost("GetProjectList")]
        public NormalResult<GetListDataResult<ProjectOutDto>> GetProjectList
            (GetListDataArgs args)
        {
            // The args object is modified in place: a DomainId entry with the caller's domain is
            // added to its Parameters before the query runs, alongside whatever parameters the
            // client sent.
            args.Parameters.Add(nameof(BaseModel.DomainId), UserContext.User.DomainId);
            var result = _projectManager.GetProjectList(args);
            if (result.Successful)
            {
                var resultData = new GetListDataResult<ProjectOutDto>();

                // Paging info from the entity query is reused unchanged; only the items are
                // converted, so totals match the query the manager ran.
                resultData.PagingInfo = result.Data.PagingInfo;

                resultData.Data = _mapper.Map<List<Project>, List<ProjectOutDto>>(result.Data.Data);
                return new NormalResult<GetListDataResult<ProjectOutDto>>() { Data = resultData };
            }
            else
            {
                return new NormalResult<GetListDataResult<ProjectOutDto>>(result.Message);
            }



        }
        #region ProjectTask

        [HttpPost("GetProjectTask")]
        public NormalResult<ProjectTaskOutDto> GetProjectTask
            (Guid id)
        {
            var result = _projectManager.GetProjectTaskById(id);
            // This has the same shape as GetProject: failure forwards the message, and success
            // maps ProjectTask to ProjectTaskOutDto.
            if (!result.Successful)
            {
                return new NormalResult<ProjectTaskOutDto>(result.Message);
            }
            return new NormalResult<ProjectTaskOutDto> { Data = _mapper.Map<ProjectTask, ProjectTaskOutDto>(result.Data) };
        }

        [HttpPost("CreateProjectTask")]
        public NormalResult CreateProjectTask(ProjectTaskInDto args)
        {
            var entity = _mapper.Map<ProjectTask>(args);
            // Tasks receive the caller's DomainId after mapping, the same way projects do, for
            // both create and update.
            entity.DomainId = UserContext.User.DomainId;
            return _projectManager.AddProjectTask(entity);


        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("UpdateProjectTask")]
        public NormalResult UpdateProjectTask(ProjectTaskInDto args)
        {
            var entity = _mapper.Map<ProjectTask>(args);
            entity.DomainId = UserContext.User.DomainId;
            return _projectManager.UpdateProjectTask(entity);
        }

        [HttpPost("RemoveProjectTask")]
        public NormalResult RemoveProjectTask(Guid id)
        {
            // Task removal and recovery mirror the project endpoints, delegating to
            // RemoveProjectTask and RestoreProjectTask by id alone.
            return _projectManager.RemoveProjectTask(id);

        }
        [HttpPost("RecoverProjectTask")]
        public NormalResult RecoverProjectTask(Guid id)
        {
            return _projectManager.RestoreProjectTask(id);

        }


        [HttpPost("GetProjectTaskList")]
        public ActionResult<NormalResult<GetListDataResult<ProjectTaskOutDto>>> GetProjectTaskList
            (GetListDataArgs args)
        {
            // The domain is added the same way as in the project list; the NormalResult returned
            // below is wrapped into the ActionResult return type implicitly.
            args.Parameters.Add(nameof(BaseModel.DomainId), UserContext.User.DomainId);
            var result = _projectManager.GetProjectTaskList(args);
            if (result.Successful)
            {
                //用auto mapper实现model转换的逻辑
                var resultObj = new GetListDataResult<ProjectTaskOutDto>();

                resultObj.PagingInfo = result.Data.PagingInfo;

                // Only the task entities are mapped; the PagingInfo assigned above comes straight
                // from the manager.
                resultObj.Data = _mapper.Map<List<ProjectTask>, List<ProjectTaskOutDto>>(result.Data.Data);
                return new NormalResult<GetListDataResult<ProjectTaskOutDto>>()
                { Data = resultObj };
            }
            else
            {
                return new NormalResult<GetListDataResult<ProjectTaskOutDto>>(result.Message);
            }



        }

        #endregion
        #region ProjectType

        [HttpPost("GetProjectType")]
        public NormalResult<ProjectTypeOutDto> GetProjectType
            (Guid id)
        {
            var result = _projectManager.GetProjectTypeById(id);
            // Failure forwards the manager's message, and success maps ProjectType to
            // ProjectTypeOutDto.
            if (!result.Successful)
            {
                return new NormalResult<ProjectTypeOutDto>(result.Message);
            }
            return new NormalResult<ProjectTypeOutDto> { Data = _mapper.Map<ProjectType, ProjectTypeOutDto>(result.Data) };
        }

        [HttpPost("CreateProjectType")]
        public NormalResult CreateProjectType(ProjectTypeInDto args)
        {
            var entity = _mapper.Map<ProjectType>(args);
            // Types are stamped with the caller's DomainId after mapping, as projects and tasks
            // are, so the DTO cannot decide the domain.
            entity.DomainId = UserContext.User.DomainId;
            return _projectManager.AddProjectType(entity);


        }

        /// <summary>
        /// 更新类型参数
        /// </summary>
        /// <param name="args">类型参数</param>
        /// <returns>NormalResult</returns>
        [HttpPost("UpdateProjectType")]
        public NormalResult UpdateProjectType(ProjectTypeInDto args)
        {
            var entity = _mapper.Map<ProjectType>(args);
            entity.DomainId = UserContext.User.DomainId;
            return _projectManager.UpdateProjectType(entity);
        }

        [HttpPost("RemoveProjectType")]
        public NormalResult RemoveProjectType(Guid id)
        {
            // Removal is by id alone through RemoveProjectType, and the manager's result is
            // returned unchanged.
            return _projectManager.RemoveProjectType(id);

        }


        [HttpPost("GetProjectTypeList")]
        public ActionResult<NormalResult<GetListDataResult<ProjectTypeOutDto>>> GetProjectTypeList(GetListDataArgs args)
        {
            // Adds the caller's DomainId to args.Parameters before querying, the same scoping the
            // other two list endpoints apply.
            args.Parameters.Add(nameof(BaseModel.DomainId), UserContext.User.DomainId);

            var result = _projectManager.GetProjectTypeList(args);
            if (result.Successful)
            {
                //用auto mapper实现model转换的逻辑
                var resultObj = new GetListDataResult<ProjectTypeOutDto>();

                resultObj.PagingInfo = result.Data.PagingInfo;

                // The item list is mapped from ProjectType to ProjectTypeOutDto; the PagingInfo
                // assigned above is the manager's own.
                resultObj.Data = _mapper.Map<List<ProjectType>, List<ProjectTypeOutDto>>(result.Data.Data);
                return new NormalResult<GetListDataResult<ProjectTypeOutDto>>()
                { Data = resultObj };

            }
            else
            {
                return new NormalResult<GetListDataResult<ProjectTypeOutDto>>(result.Message);
            }



        }
        #endregion
    }
}
