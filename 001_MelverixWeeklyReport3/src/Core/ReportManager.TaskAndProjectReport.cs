using Microsoft.EntityFrameworkCore;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using System;
using System.Linq;

namespace Melverix.WeeklyReport3.Core
{
    public partial class ReportManager
    {
        internal NormalResult<TaskReportData> GetTaskReport(ParametersContainer p)
        {
            // A missing task id returns an error result instead of throwing; date bounds are both
            // optional.
            if (p.IsNullOrEmpty("taskid"))
            {
                return new NormalResult<TaskReportData>("taskid不能为空");
            }
            var taskId = p.GetGuidValue("taskid");
            DateTime? startDate = null;
            if (!p.IsNullOrEmpty("startdate"))
            {
                var v = p.GetValue("startdate");
                startDate = DateTime.Parse(v);
            }
            DateTime? endDate = null;
            if (!p.IsNullOrEmpty("enddate"))
            {
                var v = p.GetValue("enddate");
                // The end date gets 23:59:59 appended so the range includes every entry on that
                // final day; a bare date would parse as midnight and drop that day's hours.
                endDate = DateTime.Parse(v + " 23:59:59");
            }
            // Entries without logged time are excluded so the sum counts only recorded hours.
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
            data.SpentTime = query.Sum(x => x.SpentTime).Value;
            return new NormalResult<TaskReportData>
            {
                Data = data
            };
        }
    
        internal NormalResult<ProjectReportData> GetProjectReport(ParametersContainer p)
        {
            // The project counterpart of GetTaskReport: total recorded hours of one project,
            // with optional date bounds.
            if (p.IsNullOrEmpty("projectId"))
            {
                return new NormalResult<ProjectReportData>("projectId不能为空");
            }
            var projectId = p.GetGuidValue("projectId");
            IQueryable<WeeklyReportItem_Project> query = dbContext.WeeklyReportItem_Project.AsNoTracking().Where(x => x.SpentTime != null && x.ProjectId == projectId);
            if (!p.IsNullOrEmpty("startDate"))
            {
                var startDate = DateTime.Parse(p.GetValue("startDate"));
                query = query.Where(x => x.Date >= startDate);
            }
            if (!p.IsNullOrEmpty("endDate"))
            {
                var endDate = DateTime.Parse(p.GetValue("endDate") + " 23:59:59");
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
