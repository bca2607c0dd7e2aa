/*
 * Exposes organization lookup, create, update, remove, recover, paged list and tree queries as
 * POST endpoints under api/Organization, each delegating to OrganizationManager. AutoMapper turns
 * inbound DTOs into Organization entities and turns entities back into OrganizationOutDto or
 * tree-node DTOs. Before a create or update reaches the manager, the entity is stamped with the
 * signed-in user's DomainId from UserContext. Results come back wrapped in NormalResult, and a
 * manager failure is passed on as a NormalResult built from the manager's Message.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class OrganizationController : WeeklyReportControllerBase
    {
        private readonly IMapper _mapper;
        private readonly OrganizationManager _organizationManager;

        public OrganizationController(IMapper mapper, 
            OrganizationManager organizationManager)
        {
            _mapper = mapper;
            _organizationManager=organizationManager;
        }

        [HttpPost("GetOrganization")]
        public NormalResult<OrganizationOutDto> GetOrganization(Guid id)
        {
            var result = _organizationManager.GetOrganizationById(id);

            // On failure only the manager's message is forwarded and the mapper is never invoked,
            // so no DTO is built from a failed lookup.
            if (!result.Successful)
            {
                return new NormalResult<OrganizationOutDto>(result.Message);
            }
            // The explicit generic pair selects the Organization to OrganizationOutDto map for the
            // success payload.
            return new NormalResult<OrganizationOutDto> { Data = _mapper.Map<Organization, OrganizationOutDto>(result.Data) };
        }


        [HttpPost("CreateOrganization")]
        public NormalResult CreateOrganization(OrganizationInDto args)
        {
            var model = _mapper.Map<Organization>(args);
            // DomainId is assigned after mapping, so whatever the mapper produced for it is
            // overwritten with the signed-in user's domain before the manager sees the entity.
            model.DomainId = UserContext.User.DomainId;
            return _organizationManager.AddOrganization(model);


        }

 
        [HttpPost("UpdateOrganization")]
        public NormalResult UpdateOrganization(OrganizationInDto args)
        {
            var model = _mapper.Map<Organization>(args);
            // Update is stamped the same way as create; every other field comes only from the
            // mapped DTO.
            model.DomainId = UserContext.User.DomainId;
            return _organizationManager.UpdateOrganization(model);
        }

        [HttpPost("RemoveOrganization")]
        public NormalResult RemoveOrganization(Guid id)
        {
            // The API name is Remove but the call is DeleteOrganization; what removal does to the
            // stored row is decided inside the manager.
            return _organizationManager.DeleteOrganization(id);

        }

        [HttpPost("RecoverOrganization")]
        public NormalResult RecoverOrganization(Guid id)
        {
            // This is the counterpart of RemoveOrganization and is routed to RestoreOrganization
            // by id alone.
            return _organizationManager.RestoreOrganization(id);

        }

        [HttpPost("GetOrganizationList")]
        public ActionResult<NormalResult<GetListDataResult<OrganizationOutDto>>> GetOrganizationList(GetListDataArgs args)
        {

            // The incoming args is modified in place: a DomainId entry holding the caller's domain
            // is added to its Parameters, so the manager's list query receives it together with
            // the client's own parameters.
            args.Parameters.Add(nameof(BaseModel.DomainId), UserContext.User.DomainId);

            var result = _organizationManager.GetOrganizationList(args);
            if (result.Successful)
            {
                var resultData = new GetListDataResult<OrganizationOutDto>();

                // Paging metadata passes through unchanged and only the item list is mapped, so
                // counts stay those of the entity query.
                resultData.PagingInfo = result.Data.PagingInfo;

                resultData.Data = _mapper.Map<List<Organization>, List<OrganizationOutDto>>(result.Data.Data);
                return new NormalResult<GetListDataResult<OrganizationOutDto>>() { Data = resultData };
            }
            else
            {
                return new NormalResult<GetListDataResult<OrganizationOutDto>>(result.Message);
            }



        }

        /// <summary>
        /// 根据组织结构情查询组织结构树
        /// </summary>
        /// <param name="organizationId">组织
        /// 1、空值查询所有组织结构
        /// 2、传值逐级查询，如果传具体值就查询该值下的子结构（如果该值的上级也有值则一并查询上级）
        /// </param>
        /// <param name="includeRemoved">是否包含已移除的节点,缺省false</param>
        /// <returns></returns>
        [HttpPost("GetOrganizationTree")]
        public ActionResult<NormalResult<List<OrganizationTreeNodeDto>>> GetOrganizationTree(Guid? organizationId,
            bool? includeRemoved)
        {

            // The domain comes from the user context, while the root id and includeRemoved pass
            // straight through; per the contract above, a null organizationId asks for the whole
            // structure and a null includeRemoved is documented as false.
            var result = _organizationManager.GetOrganizationTree(UserContext.User.DomainId, organizationId, includeRemoved);

            // The manager's Data list is mapped as a whole into tree-node DTOs and becomes the
            // response data.
            var model = _mapper.Map<List<OrganizationTreeNodeDto>>(result.Data);
            return new NormalResult<List<OrganizationTreeNodeDto>>()
            {
                Data = model
            };

        }
        
    }
}
