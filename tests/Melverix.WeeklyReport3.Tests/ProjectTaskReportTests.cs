/*
 * Checks the report endpoints that group spent hours by project, project task, global task, month,
 * organization and user against the fixed reports posted by ReportData. Each test asks the server
 * for a list or a flattened table and compares one item's hours with sums worked out by hand from
 * those reports. For example, ProjectOne has 3 + 2 + 4 = 9 hours, all on its design task. The
 * small helpers hide the request envelope, pick one item by id, and render a month list as
 * "month:hours" text. All tests share the data built the first time ReportData.Get runs.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    /// <summary>
    /// Project, task, monthly and organization reports over the reports of <see cref="ReportData"/>.
    /// </summary>
    [Collection("api")]
    public class ProjectTaskReportTests
    {
        /// <summary>
        /// Shared fixture of the "api" collection; xUnit runs the classes of one collection one
        /// after another, so the posted report data is not raced.
        /// </summary>
        private readonly ApiFixture api;
        /// <summary>
        /// Reused report ids; ReportData.Get builds them once and every later test class gets the
        /// same instance.
        /// </summary>
        private readonly ReportData data;
        /// <summary>
        /// Whole-year range given by dates, for endpoints that take startDate and endDate.
        /// </summary>
        private static readonly object Year2024 = new { startDate = "2024-01-01", endDate = "2024-12-31" };
        /// <summary>
        /// The same year given as year and month bounds, for the monthly endpoints.
        /// </summary>
        private static readonly object Months2024 = new { startYear = 2024, startMonth = 1, endYear = 2024, endMonth = 12 };

        public ProjectTaskReportTests(ApiFixture api)
        {
            this.api = api;
            data = ReportData.Get(api);
        }

        /// <summary>
        /// Wraps the filter in a "parameters" object and returns the "data" array of the paged
        /// result.
        /// </summary>
        private JToken List(string path, object parameters)
        {
            return api.Data("/api/Report/" + path, new { parameters })["data"];
        }

        /// <summary>
        /// Single throws unless exactly one item has the key, so a duplicate or missing row fails
        /// the test here.
        /// </summary>
        private JToken Item(string path, object parameters, string key, string value)
        {
            return List(path, parameters).Single(r => (string)r[key] == value);
        }

        /// <summary>
        /// Renders a month list such as "1:5 2:4 3:0"; the order is the one the server returns.
        /// </summary>
        private static string Months(JToken item)
        {
            return string.Join(" ", item["monthList"].Select(m => m["month"] + ":" + m["spentTime"]));
        }

        /// <summary>
        /// Asks for page 2 with a page size of 1, then checks that this one item has the same
        /// spentTime as the matching item in the unpaged list. This shows that paging does not
        /// change an item's total.
        /// </summary>
        private void SecondPageHasItsHours(string path, string key)
        {
            var second = api.Data("/api/Report/" + path, new { parameters = Months2024, pagingInfo = new { currentPage = 2, pageSize = 1 } })["data"].Single();
            Assert.Equal((float)Item(path, Months2024, key, (string)second[key])["spentTime"], (float)second["spentTime"]);
        }

        /// <summary>
        /// Expects only "successful" to be false; the message is not checked.
        /// </summary>
        private void Failed(string path, object parameters)
        {
            Assert.False((bool)api.Post("/api/Report/" + path, new { parameters })["successful"]);
        }

        [Fact]
        public void ProjectReportDataIncludesTheEndDate()
        {
            // The range ends on 01-10, so user A's 3 hours on that day count and user B's 2 hours
            // on 01-11 do not; a result of 0 would mean the end day was left out.
            Assert.Equal(3f, (float)api.Data("/api/Report/GetProjectReportData", new { projectId = data.ProjectOne, startDate = "2024-01-01", endDate = "2024-01-10" })["spentTime"]);
            // Without projectId the call must fail with the server's "projectId required" message.
            Assert.Equal("projectId不能为空", (string)api.Post("/api/Report/GetProjectReportData", new { startDate = "2024-01-01" })["message"]);
        }

        [Fact]
        public void ProjectSpentTimeListAndTable()
        {
            var project = Item("GetProjectSpentTimeList", Year2024, "projectId", data.ProjectOne);
            // 3 hours from user A plus 2 and 4 from user B.
            Assert.Equal(9f, (float)project["spentTime"]);
            Assert.Equal("设计:9", project["taskList"].Select(t => t["taskName"] + ":" + t["spentTime"]).Single());

            // The table form is keyed by the Chinese column names, and task columns join the task
            // name with the project task id.
            var row = Item("GetProjectSpentTimeDataTable", Year2024, "项目Id", data.ProjectOne);
            Assert.Equal("9", (string)row["总用时(小时)"]);
            Assert.Equal("9", (string)row["设计时间" + data.DesignTask]);
        }

        [Fact]
        public void ProjectSpentTimeByUserListAndTable()
        {
            var project = Item("GetProjectSpentTimeListByUser", Year2024, "projectId", data.ProjectOne);
            Assert.Equal(9f, (float)project["spentTime"]);
            // Sorted so the check does not depend on server order: user B has 2 + 4 = 6 and user A
            // has 3.
            Assert.Equal(new[] { "报表用户乙:6", "报表用户甲:3" }, project["userItemList"].Select(u => u["userName"] + ":" + u["spentTime"]).OrderBy(u => u));

            var row = Item("GetProjectSpentTimeDataTableByUser", Year2024, "项目Id", data.ProjectOne);
            Assert.Equal("3", (string)row["报表用户甲业务用时" + data.UserA]);
            Assert.Equal("9", (string)row["spentTime"]);
        }

        [Fact]
        public void UserSpentTimeGroupedByProjectIncludesTheEndDate()
        {
            var parameters = new { projectId = data.ProjectOne, startDate = "2024-01-01", endDate = "2024-01-10" };
            // Only user A logged ProjectOne hours by 01-10, so one user comes back, with 3 design
            // hours.
            var user = List("GetUserSpentTimeListGroupByProject", parameters).Single();
            Assert.Equal(data.UserA, (string)user["userId"]);
            Assert.Equal("设计:3", user["task"].Select(t => t["name"] + ":" + t["spentTime"]).Single());

            var row = List("GetUserSpentTimeDataTableGroupByProject", parameters).Single();
            Assert.Equal("3", (string)row["设计业务用时" + data.DesignTask]);
            // Year2024 has no projectId, so this grouping has to be refused.
            Failed("GetUserSpentTimeListGroupByProject", Year2024);
        }

        [Fact]
        public void OrganizationSpentTimeGroupedByProjectListAndTable()
        {
            // This endpoint takes startDateStr and endDateStr instead of startDate and endDate.
            var parameters = new { projectId = data.ProjectOne, startDateStr = "2024-01-01", endDateStr = "2024-12-31" };
            // Organization B holds user B alone: 2 + 4 = 6.
            var organization = Item("GetOrganizationSpentTimeListGroupByProject", parameters, "organizationId", data.OrganizationB);
            Assert.Equal(6f, (float)organization["spentTime"]);
            Assert.Equal("设计:6", organization["task"].Select(t => t["name"] + ":" + t["spentTime"]).Single());

            // Organization A holds user A alone, whose 3 hours on ProjectOne are all on the design
            // task.
            var row = Item("GetOrganizationSpentTimeDataTableGroupByProject", parameters, "组织Id", data.OrganizationA);
            Assert.Equal("3", (string)row["设计业务用时" + data.DesignTask]);
            Failed("GetOrganizationSpentTimeListGroupByProject", Year2024);
        }

        [Fact]
        public void MonthlySpentTimeGroupedByProjectListAndTables()
        {
            // January is 3 + 2 = 5, February is 4 and March is 0; the assertion expects the list
            // to stop at month 3 even though the range runs to month 12.
            Assert.Equal("1:5 2:4 3:0", Months(Item("GetMonthlySpentTimeListGroupByProject", Months2024, "projectId", data.ProjectOne)));
            // ProjectTwo only has user A's 1 hour on 03-05.
            Assert.Equal("1:0 2:0 3:1", Months(Item("GetMonthlySpentTimeListGroupByProject", Months2024, "projectId", data.ProjectTwo)));
            SecondPageHasItsHours("GetMonthlySpentTimeListGroupByProject", "projectId");
            Assert.Equal("5", (string)Item("GetMonthlySpentTimeDataTableGroupByProject", Months2024, "项目Id", data.ProjectOne)["2024年1月"]);

            // One row sums every project per month: January 5, February 4, March 1 from
            // ProjectTwo.
            var all = List("GetMonthlySpentTimeDataTableGroupByAllProject", Months2024).Single();
            Assert.Equal(new[] { "5", "4", "1" }, new[] { "2024年1月", "2024年2月", "2024年3月" }.Select(m => (string)all[m]));
        }

        [Fact]
        public void TaskSpentTimeListTableAndReportData()
        {
            // Develop hours are 4 + 5 from user A and 3 from user B, 12 in all.
            Assert.Equal(12f, (float)Item("GetTaskSpentTimeList", Year2024, "taskId", data.Develop)["spentTime"]);
            // Issue hours are 2 from user A and 6 from user B.
            Assert.Equal("8", (string)Item("GetTaskSpentTimeDataTable", Year2024, "任务Id", data.Issue)["总用时(小时)"]);

            // This endpoint uses lower-case names (taskid, startdate, enddate); both develop items
            // on 01-08 fall inside the range, giving 4 + 3 = 7.
            Assert.Equal(7f, (float)api.Data("/api/Report/GetTaskReportData", new { taskid = data.Develop, startdate = "2024-01-01", enddate = "2024-01-08" })["spentTime"]);
            Assert.Equal("taskid不能为空", (string)api.Post("/api/Report/GetTaskReportData", new { startdate = "2024-01-01" })["message"]);
        }

        [Fact]
        public void TaskSpentTimeByUserTable()
        {
            var row = Item("GetTaskSpentTimeDataTableByUser", Year2024, "任务Id", data.Develop);
            // User A has 4 + 5 develop hours and user B has 3.
            Assert.Equal("9", (string)row["报表用户甲耗时:" + data.UserA]);
            Assert.Equal("3", (string)row["报表用户乙耗时:" + data.UserB]);
            Assert.Equal("12", (string)row["spentTime"]);
        }

        [Fact]
        public void MonthlySpentTimeGroupedByTaskListAndTables()
        {
            // Develop hours are 4 + 3 in January, none in February and 5 in March.
            Assert.Equal("1:7 2:0 3:5", Months(Item("GetMonthlySpentTimeListGroupByTask", Months2024, "taskId", data.Develop)));
            SecondPageHasItsHours("GetMonthlySpentTimeListGroupByTask", "taskId");
            Assert.Equal("6", (string)Item("GetMonthlySpentTimeDataTableGroupByTask", Months2024, "任务Id", data.Issue)["2024年2月"]);

            var all = List("GetMonthlySpentTimeDataTableGroupByAllTask", Months2024).Single();
            // Only task items are summed, not project items: January is 4 + 2 + 3 = 9, February is
            // 6 and March is 5.
            Assert.Equal(new[] { "9", "6", "5" }, new[] { "2024年1月", "2024年2月", "2024年3月" }.Select(m => (string)all[m]));
        }

        [Fact]
        public void OrganizationAndUserSpentTimeOfATask()
        {
            var parameters = new { taskId = data.Develop, startDate = "2024-01-01", endDate = "2024-12-31" };
            // Organization A's develop hours are user A's 4 + 5.
            Assert.Equal("9", (string)Item("GetOrganizationSpentTimeDataTableGroupByTask", parameters, "组织Id", data.OrganizationA)["总用时(小时)"]);
            var user = Item("GetUserSpentTimeDataTableGroupByTask", parameters, "用户Id", data.UserB);
            Assert.Equal("3", (string)user["总用时(小时)"]);
            // User B's row also carries the name of the organization user B belongs to.
            Assert.Equal("报表二部", (string)user["组织名称"]);

            // Year2024 has no taskId, so both task groupings have to be refused.
            Failed("GetOrganizationSpentTimeDataTableGroupByTask", Year2024);
            Failed("GetUserSpentTimeDataTableGroupByTask", Year2024);
        }
    }
}
