/*
 * Totals recorded spent time for one task or one project from the weekly report item tables,
 * optionally bounded by a start and end date. Each method checks that the id parameter is present,
 * returns an error result when it is missing, then builds a no-tracking query whose filters are
 * added one by one and combine as AND. The query runs only once, at the Sum call, and the total is
 * wrapped in a NormalResult.
 */
using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using System;
using System.Linq;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        /// <summary>
        /// Reads the lowercase keys "taskid", "startdate" and "enddate"; either date may be absent,
        /// leaving that side unbounded.
        /// </summary>
        internal NormalResult<TaskReportData> GetTaskReport(ParametersContainer parameters)
        {
            if (parameters.IsNullOrEmpty("taskid"))
            {
                return new NormalResult<TaskReportData>("taskid不能为空");
            }
            var taskId = parameters.GetGuidValue("taskid");
            DateTime? startDate = null;
            if (!parameters.IsNullOrEmpty("startdate"))
            {
                var value = parameters.GetValue("startdate");
                startDate = DateTime.Parse(value);
            }
            DateTime? endDate = null;
            if (!parameters.IsNullOrEmpty("enddate"))
            {
                var value = parameters.GetValue("enddate");
                // Appending a time makes a date-only input cover the whole end day, so records
                // stamped later that day still pass the upper bound.
                endDate = DateTime.Parse(value + " 23:59:59");
            }
            // Records with no SpentTime are excluded before summing, and AsNoTracking loads
            // nothing into the change tracker because this query only reads.
            IQueryable<WeeklyReportItem_Task> query = dbContext.WeeklyReportItem_Task.AsNoTracking().Where(x => x.SpentTime != null && x.TaskId == taskId);
            if (startDate.HasValue)
            {
                query = query.Where(x => x.Date >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                query = query.Where(x => x.Date <= endDate.Value);
            }
            var data = new TaskReportData();
            // The query is sent to the database here, with every filter added above folded into
            // one aggregate.
            data.SpentTime = query.Sum(x => x.SpentTime).Value;
            return new NormalResult<TaskReportData>
            {
                Data = data
            };
        }
    
        internal NormalResult<ProjectReportData> GetProjectReport(ParametersContainer parameters)
        {
            // The project counterpart of GetTaskReport: total recorded hours of one project,
            // with optional date bounds.
            if (parameters.IsNullOrEmpty("projectId"))
            {
                return new NormalResult<ProjectReportData>("projectId不能为空");
            }
            // The keys here use camel case ("projectId", "startDate", "endDate"), unlike the task
            // report's keys.
            var projectId = parameters.GetGuidValue("projectId");
            IQueryable<WeeklyReportItem_Project> query = dbContext.WeeklyReportItem_Project.AsNoTracking().Where(x => x.SpentTime != null && x.ProjectId == projectId);
            if (!parameters.IsNullOrEmpty("startDate"))
            {
                var startDate = DateTime.Parse(parameters.GetValue("startDate"));
                query = query.Where(x => x.Date >= startDate);
            }
            if (!parameters.IsNullOrEmpty("endDate"))
            {
                // As in the task report, the end date is pushed to 23:59:59 so the last day counts
                // in full.
                var endDate = DateTime.Parse(parameters.GetValue("endDate") + " 23:59:59");
                query = query.Where(x => x.Date <= endDate);
            }
            var data = new ProjectReportData();
            data.SpentTime = query.Sum(x => x.SpentTime).Value;
            return new NormalResult<ProjectReportData>
            {
                Data = data
            };
        }
    }
}
