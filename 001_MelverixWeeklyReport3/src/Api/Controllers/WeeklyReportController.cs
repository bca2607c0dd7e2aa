/*
 * Exposes weekly report endpoints, all as POST, that delegate to WeeklyReportManager and use
 * AutoMapper to convert between entity and DTO types. Read endpoints pass the manager's failure
 * message through unchanged, or wrap the mapped entity in NormalResult. Post and delete return the
 * manager's result directly. Scoping comes from UserContext on the base class: Post stamps the
 * user's ids and computes the week's dates, and the list query adds the caller's DomainId as a
 * parameter. A separate endpoint combines the domain's WeeklyReportPostCondition setting with the
 * current date to decide whether a given year and week may be written.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Core;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class WeeklyReportController : WeeklyReportControllerBase
    {
        private readonly IMapper _mapper;

        private readonly WeeklyReportManager _weeklyReportManager;
        private readonly DomainManager _domainManager;

        public WeeklyReportController(
            IMapper mapper,
            WeeklyReportManager weeklyReportManager,
            DomainManager domainManager
            )
        {
            _mapper = mapper;
            _weeklyReportManager = weeklyReportManager;
            _domainManager = domainManager;
        }


        [HttpPost("GetWeeklyReport")]
        public NormalResult<WeeklyReportOutDto> GetWeeklyReport(Guid id)
        {
            var getResult = _weeklyReportManager.GetWeeklyReportById(id);

            // On failure only the message is kept; on success the WeeklyReport entity is mapped to
            // WeeklyReportOutDto.
            if (!getResult.Successful)
            {
                return new NormalResult<WeeklyReportOutDto>(getResult.Message);
            }

            return new NormalResult<WeeklyReportOutDto>
            {
                Data = _mapper.Map<WeeklyReport, WeeklyReportOutDto>(getResult.Data)
            };
        }

        /// <summary>
        /// 提交（新增或修改）周报
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("Post")]
        public NormalResult<Guid> Post(
            WeeklyReportInDto args)
        {
            // The identity fields are overwritten after mapping, so whatever the mapping put there
            // is replaced by the logged-in user's domain, user and organization ids.
            var model = _mapper.Map<WeeklyReport>(args);
            model.DomainId = UserContext.User.DomainId;
            model.UserId = UserContext.User.Id;
            model.OrganizationId = UserContext.User.OrganizationId;


            // Monday and Sunday are derived from Year and WeekOfYear through
            // DateTimeHelper.GetWeek instead of coming from the client, which keeps the saved date
            // range in step with the week number.
            DateTimeHelper.GetWeek(model.Year, model.WeekOfYear, out DateTime monday, out DateTime sunday);
            model.Monday = monday;
            model.Sunday = sunday;

            return _weeklyReportManager.SaveWeeklyReport(model);
        }

        [HttpPost("RemoveWeeklyReport")]
        public NormalResult RemoveWeeklyReport(Guid id)
        {
            return _weeklyReportManager.DeleteWeeklyReport(id);
        }

        [HttpPost("GetWeeklyReportByUser")]
        public NormalResult<WeeklyReportOutDto> GetWeeklyReportByUser(GetWeeklyReportByUserArgs args)
        {
            var getResult = _weeklyReportManager.GetWeeklyReportByUser(args);

            if (!getResult.Successful)
            {
                return new NormalResult<WeeklyReportOutDto>(getResult.Message);
            }

            return new NormalResult<WeeklyReportOutDto>
            {
                Data = _mapper.Map<WeeklyReport, WeeklyReportOutDto>(getResult.Data)
            };
        }

        [HttpPost("GetWeeklyReportList")]
        public NormalResult<GetListDataResult<WeeklyReportInListDto>> GetWeeklyReportList(GetListDataArgs args)
        {
            // The key is nameof(BaseModel.DomainId), i.e. "DomainId", added on top of the client's
            // own parameters so the manager receives the caller's domain.
            args.Parameters.Add(nameof(BaseModel.DomainId), UserContext.User.DomainId);
            var result = _weeklyReportManager.GetWeeklyReportList(args);

            if (result.Successful)
            {
                var listData = new GetListDataResult<WeeklyReportInListDto>();

                // PagingInfo is copied unchanged; only the row list is mapped to
                // WeeklyReportInListDto.
                listData.PagingInfo = result.Data.PagingInfo;
                listData.Data = _mapper.Map<List<WeeklyReportInListDto>>(result.Data.Data);

                return new NormalResult<GetListDataResult<WeeklyReportInListDto>>
                {
                    Data = listData
                };
            }
            else
            {
                return new NormalResult<GetListDataResult<WeeklyReportInListDto>>(result.Message);
            }
        }

        /// <summary>
        /// 依据周报撰写条件设置（0不限制；2周一可撰写上一周），返回当前是否可以撰写某周的周报
        /// </summary>
        /// <returns></returns>
        [HttpPost("GetWeeklyReportPostConditionResult")]
        public NormalResult<bool> GetWeeklyReportPostConditionResult(int year, int weekOfYear)
        {
            // The rules below run in order and the first match returns true. Condition 0 allows
            // any week. Any condition allows the current week. Last year's final week is allowed
            // during week 1 of January. Condition 2 also allows the previous week on a Monday.
            var settings = _domainManager.GetSettings(UserContext.User.DomainId).Data;

            if (settings.WeeklyReportPostCondition == 0)      //从不
            {
                return new NormalResult<bool> { Data = true };   //都是可以的
            }

            // Example: if today is in week 20, then (this year, 20) passes; under condition 2,
            // (this year, 19) passes only if today is Monday.
            var thisWeekOfTheYear = DateTimeHelper.GetWeekOfYear(DateTime.Now);
            //是本周撰写本周的周报
            if (year == DateTime.Now.Year && weekOfYear == thisWeekOfTheYear)
            {
                return new NormalResult<bool> { Data = true };
            }

            //本年第一周可以撰写上一年最后一周的周报
            if (DateTime.Now.Year - year == 1 && weekOfYear == DateTimeHelper.GetYearWeekCount(year))
            {
                // Last year's final week, meaning weekOfYear equals GetYearWeekCount of that year,
                // is accepted only while today is in January and in week 1; from week 2 on it is
                // refused.
                if (DateTime.Now.Month == 1 && thisWeekOfTheYear == 1)
                {
                    return new NormalResult<bool> { Data = true };
                }
            }

            if (settings.WeeklyReportPostCondition == 2)         //从周一开始，只能撰写上一周的周报
            {
                //是本年上周撰写
                if (year == DateTime.Now.Year && thisWeekOfTheYear - weekOfYear == 1)
                {
                    // Because year must equal the current year, a Monday in week 1 cannot reach
                    // last year's final week through this branch; only the boundary rule above
                    // covers that case.
                    if (DateTime.Now.DayOfWeek == DayOfWeek.Monday)
                    {
                        return new NormalResult<bool> { Data = true };
                    }
                }
            }

            // Everything else is refused, including future weeks and weeks more than one back.
            // Under a nonzero condition other than 2, only the current week and the year-boundary
            // case pass.
            return new NormalResult<bool> { Data = false };
        }
    }
}
