/*
 * Builds, through the public API, the organizations, users, projects and weekly reports that the
 * report tests measure against. The shared instance is created once, and the ids it collects are
 * then read by every report test class. The constructor first creates the structure, then logs in
 * as each new user and posts that user's reports with the user's own token. The ids are looked up
 * between steps because the create calls' results are not used, and each lookup expects exactly
 * one match.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Melverix.WeeklyReport3.Tests
{
    /// <summary>
    /// Two users in two organizations post reports in 2024 through the API:
    /// user A: week 2 (develop 4h on 01-08, issue 2h on 01-09, P1 3h on 01-10), week 10 (develop 5h on 03-04, P2 1h on 03-05);
    /// user B: week 2 (develop 3h on 01-08, P1 2h on 01-11), week 6 (issue 6h on 02-06, P1 4h on 02-07).
    /// </summary>
    public class ReportData
    {
        /// <summary>
        /// Kept across test classes so the reports are posted only once per test run.
        /// </summary>
        private static ReportData instance;

        /// <summary>
        /// Ids of the created or looked-up records, in the order the constructor fills them; the
        /// comparisons in the report tests are keyed on them.
        /// </summary>
        public string RootId, OrganizationA, OrganizationB, UserA, UserB, Develop, Issue, ProjectOne, ProjectTwo, DesignTask;

        public static ReportData Get(ApiFixture api)
        {
            // The first caller builds the data and later callers get the same object.
            return instance ??= new ReportData(api);
        }

        private ReportData(ApiFixture api)
        {
            // The admin's own organization, used as the root scope in the user reports.
            RootId = (string)api.Admin["organizationId"];
            OrganizationA = CreateOrganization(api, "报表一部");
            OrganizationB = CreateOrganization(api, "报表二部");
            UserA = CreateUser(api, "report-a", "报表用户甲", OrganizationA);
            UserB = CreateUser(api, "report-b", "报表用户乙", OrganizationB);
            // The develop and issue tasks are default tasks from setup, so they are looked up by
            // name instead of created.
            Develop = (string)api.Data("/api/Task/GetTaskList", new { parameters = new { keyword = "开发任务" } })["data"].Single()["id"];
            Issue = (string)api.Data("/api/Task/GetTaskList", new { parameters = new { keyword = "问题处理" } })["data"].Single()["id"];
            // Each project gets one project task, whose id comes back through the out parameter.
            ProjectOne = CreateProject(api, "报表项目一", "R-1", "设计", out DesignTask);
            ProjectTwo = CreateProject(api, "报表项目二", "R-2", "实施", out var implementTask);

            // "pw" is the password CreateUser gives both users.
            var tokenA = (string)api.Login("report-a", "pw")["data"]["userContext"]["token"];
            var tokenB = (string)api.Login("report-b", "pw")["data"]["userContext"]["token"];
            // The arguments are week of year, then month, then the task items and the project
            // items of that week.
            Post(api, tokenA, 2, 1, new[] { Item(Develop, "2024-01-08", 4), Item(Issue, "2024-01-09", 2) }, new[] { ProjectItem(ProjectOne, DesignTask, "2024-01-10", 3) });
            Post(api, tokenA, 10, 3, new[] { Item(Develop, "2024-03-04", 5) }, new[] { ProjectItem(ProjectTwo, implementTask, "2024-03-05", 1) });
            Post(api, tokenB, 2, 1, new[] { Item(Develop, "2024-01-08", 3) }, new[] { ProjectItem(ProjectOne, DesignTask, "2024-01-11", 2) });
            Post(api, tokenB, 6, 2, new[] { Item(Issue, "2024-02-06", 6) }, new[] { ProjectItem(ProjectOne, DesignTask, "2024-02-07", 4) });
        }

        /// <summary>
        /// Creates the organization under the admin's organization and searches the same parent by
        /// name to get its id.
        /// </summary>
        private static string CreateOrganization(ApiFixture api, string name)
        {
            api.Data("/api/Organization/CreateOrganization", new { parentId = (string)api.Admin["organizationId"], name });
            return (string)api.Data("/api/Organization/GetOrganizationList", new { parameters = new { parentId = (string)api.Admin["organizationId"], keyword = name } })["data"].Single()["id"];
        }

        /// <summary>
        /// The account is used as the search keyword, so it must match only this user.
        /// </summary>
        private static string CreateUser(ApiFixture api, string account, string name, string organizationId)
        {
            api.Data("/api/User/CreateUser", new { organizationId, account, password = "pw", name });
            return (string)api.Data("/api/User/GetUserList", new { parameters = new { keyword = account } })["data"].Single()["id"];
        }

        /// <summary>
        /// Creates the project, then its only task; Single on the task list works because the
        /// project had no tasks before.
        /// </summary>
        private static string CreateProject(ApiFixture api, string name, string serialNumber, string taskName, out string projectTaskId)
        {
            api.Data("/api/Project/CreateProject", new { name, serialNumber });
            var projectId = (string)api.Data("/api/Project/GetProjectList", new { parameters = new { keyword = name } })["data"].Single()["id"];
            api.Data("/api/Project/CreateProjectTask", new { projectId, name = taskName });
            projectTaskId = (string)api.Data("/api/Project/GetProjectTaskList", new { parameters = new { projectId } })["data"].Single()["id"];
            return projectId;
        }

        /// <summary>
        /// Derives the month from characters 5 and 6 of the date: "2024-03-04" gives "03", which is
        /// 3. The content "做了" plus the hours (for example "做了4") is what the daily reports read
        /// back.
        /// </summary>
        private static object Item(string taskId, string date, float spentTime)
        {
            return new { taskId, date, year = 2024, month = int.Parse(date.Substring(5, 2)), spentTime, content = "做了" + spentTime };
        }

        /// <summary>
        /// Project items have no content field, unlike task items.
        /// </summary>
        private static object ProjectItem(string projectId, string projectTaskId, string date, float spentTime)
        {
            return new { projectId, projectTaskId, date, year = 2024, month = int.Parse(date.Substring(5, 2)), spentTime };
        }

        /// <summary>
        /// Posting with the user's token makes the report belong to that user; a refusal fails at
        /// once and shows the server's message.
        /// </summary>
        private static void Post(ApiFixture api, string token, int week, int month, object[] tasks, object[] projects)
        {
            var result = api.Post("/api/WeeklyReport/Post", new { year = 2024, weekOfYear = week, month, weeklyReportItem_Task = tasks, weeklyReportItem_Project = projects }, token);
            Xunit.Assert.True((bool)result["successful"], (string)result["message"]);
        }
    }
}
