/*
 * Exposes weekly-report statistics as POST endpoints under api/Report. Each endpoint hands its
 * request arguments to ReportManager and returns a NormalResult built from that manager's answer.
 * Most actions first add the signed-in user's domain, read from the inherited UserContext, to the
 * query parameters as @DomainId, so the manager sees the caller's domain rather than one taken
 * from the request body. Many endpoints come in pairs: a list form returns the manager's typed
 * rows as they are, while a DataTable form makes the same manager call, copies its PagingInfo and
 * converts the rows with ConvertToDataTable into an untyped GetListDataResult. Because the class
 * carries [ApiController], complex arguments are bound from the JSON request body.
 */
using AutoMapper;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Core;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using System.Data.Common;

namespace Melverix.WeeklyReport3.Api.Controllers
{
    /// <summary>
    /// 报表控制器
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class ReportController : WeeklyReportControllerBase
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// Every action in this controller calls this manager for its data; the actions only adjust
        /// the arguments before the call and reshape the result after it.
        /// </summary>
        private readonly ReportManager _reportManager;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="mapper"></param>
        /// <param name="reportManager"></param>
        public ReportController(IMapper mapper, ReportManager reportManager)
        {
            // Both services come from the ASP.NET Core dependency-injection container; controllers
            // are created per request, so these references live only as long as one call.
            _mapper = mapper;
            _reportManager = reportManager;
        }

        #region 按人统计周报

        /// <summary>
        /// 获取某人在某时段始末之间的周报工时数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetWeeklyReportSpentTimeByUser")]
        public NormalResult<WeeklyReportSpentTime> GetWeeklyReportSpentTimeByUser(GetWeeklyReportByUserArgs args)
        {
            // The arguments go to the manager as bound from the request; this action takes
            // GetWeeklyReportByUserArgs rather than a parameter collection, and no @DomainId is
            // added in this controller.
            return _reportManager.GetWeeklyReportSpentTime(args);
        }

        /// <summary>
        /// 获取添加了周报的员工在各时段里的周报统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetWeeklyReportSpentTimeListGroupByUserAndWeek")]
        public NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUserAndWeek>> GetWeeklyReportSpentTimeListGroupByUserAndWeek(GetListDataArgs args)
        {
            // Returns the manager's typed rows and paging info exactly as built; the table action
            // below runs the same manager query, so both forms of this report stay in step.
            return _reportManager.GetSpentTimeByUserAndWeek(args);
        }

        /// <summary>
        /// 获取添加了周报的员工在各时段里的周报统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetWeeklyReportSpentTimeDataTableGroupByUserAndWeek")]
        public NormalResult<GetListDataResult> GetWeeklyReportSpentTimeDataTableGroupByUserAndWeek(GetListDataArgs args)
        {
            // Reuses GetSpentTimeByUserAndWeek so the list and table forms of this report always
            // share one query and the same filters from the request.
            var result = _reportManager.GetSpentTimeByUserAndWeek(args);
            // Failure is checked before anything reads result.Data, because the steps below read
            // both Data.PagingInfo and Data.Data.
            if (result.Successful == false)
            {
                // The failed result has a different generic type from this action's return type,
                // so only its message is carried over into a new result of the table type.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            // Builds the untyped payload; the manager's page metadata is copied across unchanged,
            // and only the form of the rows changes.
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            // ConvertToDataTable is applied to the typed row list; its output replaces the typed
            // rows, so the client receives table-shaped data instead of objects of the report
            // type.
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        #endregion

        #region 按人统计日周报

        /// <summary>
        /// 获取添加了日周报的员工在各时段里的日周报统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetDailyWeeklyReportSpentTimeListGroupByUserAndTaskType")]
        public NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>> GetDailyWeeklyReportSpentTimeListGroupByUserAndTaskType(GetListDataArgs args)
        {
            // The caller's domain goes into the request's own parameter collection before the
            // manager call, so the manager's query sees it; its value comes from the user context,
            // not from the request body.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            var result = _reportManager.GetDailySpentTimeGroupedByUser(args);
            // On failure a new result of the same type is built from the manager's message alone;
            // on success the manager's result object is returned unchanged.
            if (result.Successful == false)
            {
                return new NormalResult<GetListDataResult<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType>>(result.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取添加了日周报的员工在各时段里的日周报统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetDailyWeeklyReportSpentTimeDataTableGroupByUserAndTaskType")]
        public NormalResult<GetListDataResult> GetDailyWeeklyReportSpentTimeDataTableGroupByUserAndTaskType(GetListDataArgs args)
        {
            // Same domain step and same manager call as the list action above, so both forms of
            // this report run with the same parameters.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            var result = _reportManager.GetDailySpentTimeGroupedByUser(args);
            if (result.Successful == false)
            {
                // Only the message of the failed typed result is passed on, wrapped in the table
                // result type.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            // The daily-weekly rows are converted to a table in the same way as every other table
            // endpoint in this controller.
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }


        /// <summary>
        /// 获取某人的周报数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetUserReportData")]
        public NormalResult<UserReportData> GetUserReportData(ParametersContainer args)
        {
            // Here args is itself the parameter collection, so the domain is added to it directly
            // instead of to a Parameters property.
            args.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetUserReport(args);
        }

        #endregion

        #region 按人统计工时

        /// <summary>
        /// 获取添加了周报的员工在在某时段始末之间的周报统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetWeeklyReportSpentTimeListGroupByUser")]
        public NormalResult<GetListDataResult<WeeklyReportSpentTimeGroupByUser>> GetWeeklyReportSpentTimeListGroupByUser(GetListDataArgs args)
        {
            // The domain is added before the per-user grouping query; the table form below repeats
            // this step so both forms filter alike.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetSpentTimeGroupByUser(args);
        }

        /// <summary>
        /// 获取添加了周报的员工在在某时段始末之间的周报统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetWeeklyReportSpentTimeDataTableGroupByUser")]
        public NormalResult<GetListDataResult> GetWeeklyReportSpentTimeDataTableGroupByUser(GetListDataArgs args)
        {
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // Shares GetSpentTimeGroupByUser with the list action above, so the table has the same
            // rows and paging as the list.
            var result = _reportManager.GetSpentTimeGroupByUser(args);
            if (result.Successful == false)
            {
                // Stops before the conversion, which would otherwise read the missing data of a
                // failed result.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取各员工工时数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetUserSpentTimeDataTable")]
        public NormalResult<GetListDataResult> GetUserSpentTimeDataTable(GetListDataArgs args)
        {
            // Adds the caller's domain, then builds the per-user spent-time report; this
            // controller exposes that report only in table form.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            var result = _reportManager.BuildUserSpentTimeReport(args);
            if (result.Successful == false)
            {
                // A failure keeps only the manager's message and skips the table conversion.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }



        /// <summary>
        /// 获取员工周报状态列表
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetUserWeeklyReportStatusListByMonth")]
        public NormalResult<List<UserWeeklyReportStatus>> GetUserWeeklyReportStatusListByMonth(ParametersContainer args)
        {
            // Adds the caller's domain to the parameter collection before the status query reads
            // it.
            args.Add("@DomainId", UserContext.User.DomainId);
            var result = _reportManager.GetUserWeeklyReportStatuses(args);
            // Both outcomes produce new result objects: on success only Data is copied into a
            // fresh result, and on failure only the message is carried over.
            if (result.Successful)
            {
                return new NormalResult<List<UserWeeklyReportStatus>>()
                {
                    Data = result.Data,
                };
            }
            return new NormalResult<List<UserWeeklyReportStatus>>(result.Message);
        }
        #endregion

        #region 按项目统计工时
        /// <summary>
        /// 获取某实体在某时段始末之间的项目统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetProjectReportData")]
        public NormalResult<ProjectReportData> GetProjectReportData(ParametersContainer args)
        {
            // The domain is added to the container, and the manager's ProjectReportData result is
            // then returned as is.
            args.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetProjectReport(args);
        }

        /// <summary>
        /// 查看某实体在某时段始末之间的项目统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetProjectSpentTimeList")]
        public NormalResult<GetListDataResult<ProjectSpentTime>> GetProjectSpentTimeList(GetListDataArgs args)
        {
            // Adds the domain before the per-project spent-time query; the table action below does
            // the same so the two forms match.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetProjectSpentTimes(args);
        }

        /// <summary>
        /// 查看某实体在某时段始末之间的项目统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetProjectSpentTimeDataTable")]
        public NormalResult<GetListDataResult> GetProjectSpentTimeDataTable(GetListDataArgs args)
        {
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // Uses the same GetProjectSpentTimes call as the list action, so paging and filtering
            // are identical in both forms.
            var result = _reportManager.GetProjectSpentTimes(args);
            if (result.Successful == false)
            {
                // Only the message of a failed project query is carried into the table result
                // type.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取项目工时列表(根据用户在项目上的工时多少排序)
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetProjectSpentTimeListByUser")]
        public NormalResult<GetListDataResult<ProjectSpentTimeByUser>> GetProjectSpentTimeListByUser(GetListDataArgs args)
        {
            // Adds the domain before asking for project spent time grouped per user.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            var result = _reportManager.GetProjectSpentTimeByUser(args);
            // A successful result is returned as the manager built it; a failure is rebuilt from
            // its message alone.
            if (result.Successful)
            {
                return result;
            }
            return new NormalResult<GetListDataResult<ProjectSpentTimeByUser>>(result.Message);
        }

        /// <summary>
        /// 某人各项目工时(根据用户在项目上的工时多少排序)
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetProjectSpentTimeDataTableByUser")]
        public NormalResult<GetListDataResult> GetProjectSpentTimeDataTableByUser(GetListDataArgs args)
        {
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // Same manager call as the list action above, reshaped into a table after the success
            // check.
            var result = _reportManager.GetProjectSpentTimeByUser(args);
            if (result.Successful == false)
            {
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }
        /// <summary>
        /// 获取添加了周报的员工在各项目工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetUserSpentTimeListGroupByProject")]
        public NormalResult<GetListDataResult<UserSpentTimeGroupByProject>> GetUserSpentTimeListGroupByProject(GetListDataArgs args)
        {
            // No @DomainId is added here or in the table form below; the request's parameters
            // reach GetUserSpentTimeByProject as sent.
            return _reportManager.GetUserSpentTimeByProject(args);
        }

        /// <summary>
        /// 获取添加了周报的员工在各项目工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetUserSpentTimeDataTableGroupByProject")]
        public NormalResult<GetListDataResult> GetUserSpentTimeDataTableGroupByProject(GetListDataArgs args)
        {
            // Shares GetUserSpentTimeByProject with the list action above, so the table carries
            // the same rows and paging.
            var result = _reportManager.GetUserSpentTimeByProject(args);
            if (result.Successful == false)
            {
                // Stops before the conversion step on failure, passing on only the manager's
                // message.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取各子实体各项目工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetOrganizationSpentTimeListGroupByProject")]
        public NormalResult<GetListDataResult<OrganizationSpentTimeGroupByProject>> GetOrganizationSpentTimeListGroupByProject(GetListDataArgs args)
        {
            // Passes the request straight to GetOrganizationSpentTime; no domain parameter is
            // added in this controller.
            return _reportManager.GetOrganizationSpentTime(args);
        }

        /// <summary>
        /// 获取各子实体各项目工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetOrganizationSpentTimeDataTableGroupByProject")]
        public NormalResult<GetListDataResult> GetOrganizationSpentTimeDataTableGroupByProject(GetListDataArgs args)
        {
            // Same manager call as the list action above; the failure check must come before the
            // conversion, which reads result.Data.
            var result = _reportManager.GetOrganizationSpentTime(args);
            if (result.Successful == false)
            {
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取各月各项目工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetMonthlySpentTimeListGroupByProject")]
        public NormalResult<GetListDataResult<MonthlySpentTimeGroupByProject>> GetMonthlySpentTimeListGroupByProject(GetListDataArgs args)
        {
            // Adds the caller's domain before the monthly per-project query.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetMonthlySpentTimeGroupByProject(args);
        }

        /// <summary>
        /// 获取各月各项目工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetMonthlySpentTimeDataTableGroupByProject")]
        public NormalResult<GetListDataResult> GetMonthlySpentTimeDataTableGroupByProject(GetListDataArgs args)
        {
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // The same monthly per-project query as the list action above, so both forms see the
            // same data.
            var result = _reportManager.GetMonthlySpentTimeGroupByProject(args);
            // Copies the page metadata and converts the monthly rows, in the same way as the other
            // table endpoints.
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取各月在'所有'项目工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetMonthlySpentTimeDataTableGroupByAllProject")]
        public NormalResult<GetListDataResult> GetMonthlySpentTimeDataTableGroupByAllProject(GetListDataArgs args)
        {
            // Adds the caller's domain before the totals query covering all projects.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // Calls GetMonthlySpentTimeOfAllProjects, a separate manager query that this
            // controller exposes only in table form.
            var result = _reportManager.GetMonthlySpentTimeOfAllProjects(args);
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        #endregion

        #region 按任务统计工时

        /// <summary>
        /// 查看某实体在某时段始末之间的任务统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetTaskSpentTimeList")]
        public NormalResult<GetListDataResult<TaskSpentTime>> GetTaskSpentTimeList(GetListDataArgs args)
        {
            // Adds the domain before the per-task spent-time query; the table action below repeats
            // the step.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetTaskSpentTimeReport(args);
        }

        /// <summary>
        /// 查看某实体在某时段始末之间的任务统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetTaskSpentTimeDataTable")]
        public NormalResult<GetListDataResult> GetTaskSpentTimeDataTable(GetListDataArgs args)
        {
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // Same GetTaskSpentTimeReport call as the list action, so both forms share filters and
            // paging.
            var result = _reportManager.GetTaskSpentTimeReport(args);
            if (result.Successful == false)
            {
                // Only the message of a failed task query is passed on in the table result type.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取某时段始末之间的任务统计数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetTaskReportData")]
        public NormalResult<TaskReportData> GetTaskReportData(ParametersContainer args)
        {
            // args is the parameter collection itself here, so the domain goes straight into it
            // before GetTaskReport reads it.
            args.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetTaskReport(args);
        }

        /// <summary>
        /// 获取某人任务工时(根据用户在任务上的工时多少排序)
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetTaskSpentTimeDataTableByUser")]
        public NormalResult<GetListDataResult> GetTaskSpentTimeDataTableByUser(GetListDataArgs args)
        {
            // Adds the domain before the per-user task query, which this controller exposes only
            // in table form.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            var result = _reportManager.GetTaskSpentTimeByUser(args);
            if (result.Successful == false)
            {
                // Conversion is skipped on failure, and only the manager's message is returned.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取各月各任务工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetMonthlySpentTimeListGroupByTask")]
        public NormalResult<GetListDataResult<MonthlySpentTimeGroupByTask>> GetMonthlySpentTimeListGroupByTask(GetListDataArgs args)
        {
            // Adds the caller's domain before the monthly per-task query.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            return _reportManager.GetMonthlySpentTimeGroupByTask(args);
        }

        /// <summary>
        /// 获取各月各任务工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetMonthlySpentTimeDataTableGroupByTask")]
        public NormalResult<GetListDataResult> GetMonthlySpentTimeDataTableGroupByTask(GetListDataArgs args)
        {
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // The same monthly per-task query as the list action above, so the table matches the
            // list.
            var result = _reportManager.GetMonthlySpentTimeGroupByTask(args);
            // Copies paging and converts the rows, in the same shape as the monthly per-project
            // table.
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }
        /// <summary>
        /// 获取各月在'所有'任务工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetMonthlySpentTimeDataTableGroupByAllTask")]
        public NormalResult<GetListDataResult> GetMonthlySpentTimeDataTableGroupByAllTask(GetListDataArgs args)
        {
            // Adds the caller's domain before the totals query covering all tasks.
            args.Parameters.Add("@DomainId", UserContext.User.DomainId);
            // GetMonthlySpentTimeOfAllTasks is the task counterpart of the all-projects monthly
            // query above and is likewise exposed only as a table.
            var result = _reportManager.GetMonthlySpentTimeOfAllTasks(args);
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取各子实体各任务工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetOrganizationSpentTimeDataTableGroupByTask")]
        public NormalResult<GetListDataResult> GetOrganizationSpentTimeDataTableGroupByTask(GetListDataArgs args)
        {
            // No domain is added here; the request's parameters reach
            // GetOrganizationSpentTimeByTask unchanged.
            var result = _reportManager.GetOrganizationSpentTimeByTask(args);
            if (result.Successful == false)
            {
                // On failure only the manager's message is carried into the table result type.
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        /// <summary>
        /// 获取添加了周报的员工在各任务上的统计工时
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [HttpPost("GetUserSpentTimeDataTableGroupByTask")]
        public NormalResult<GetListDataResult> GetUserSpentTimeDataTableGroupByTask(GetListDataArgs args)
        {
            // No domain is added here either; the arguments reach GetUserSpentTimeGroupByTask as
            // sent by the client.
            var result = _reportManager.GetUserSpentTimeGroupByTask(args);
            if (result.Successful == false)
            {
                return new NormalResult<GetListDataResult>(result.Message);
            }
            var resultData = new GetListDataResult();
            resultData.PagingInfo = result.Data.PagingInfo;
            // Converts the per-user task rows to a table after the page metadata has been copied,
            // matching every other table endpoint in this controller.
            resultData.Data = result.Data.Data.ConvertToDataTable();
            return new NormalResult<GetListDataResult>()
            {
                Data = resultData,
            };
        }

        #endregion
    }
}
