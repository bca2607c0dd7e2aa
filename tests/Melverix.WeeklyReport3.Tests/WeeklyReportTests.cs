/*
 * Runs end-to-end checks of the weekly report API through a fixture shared by the "api" test
 * collection. The first test posts three reports for the admin user in different months. It reads
 * one back, edits its items, then fetches, lists, filters and sorts them before removing all
 * three. The second test writes the report posting condition straight into the database through
 * the app's service container and checks what the condition endpoint answers. The first test
 * expects exactly three admin reports, so it deletes what it created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Melverix.WeeklyReport3.Models;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    [Collection("api")]
    public class WeeklyReportTests
    {
        /// <summary>
        /// The fixture is shared across the collection, so rows written here stay visible to other
        /// tests unless removed.
        /// </summary>
        private readonly ApiFixture api;

        public WeeklyReportTests(ApiFixture api)
        {
            this.api = api;
        }

        /// <summary>
        /// Single throws unless the keyword matches exactly one task, so a changed seed list fails
        /// here rather than later.
        /// </summary>
        private string TaskId(string name)
        {
            return (string)api.Data("/api/Task/GetTaskList", new { parameters = new { keyword = name } })["data"].Single()["id"];
        }

        /// <summary>
        /// Accepts an anonymous object or a dictionary, and always overwrites the user filter with
        /// the admin's id, so other users' reports never enter counts or orderings.
        /// </summary>
        private JToken ListAdminReports(object parameters = null, string orderBy = null)
        {
            var filters = JObject.FromObject(parameters ?? new { });
            filters["筛选-用户ID"] = (string)api.Admin["id"];
            return api.Data("/api/WeeklyReport/GetWeeklyReportList", new { parameters = filters, orderBy });
        }

        [Fact]
        public void PostReadEditListAndRemoveReportsMonthsApart()
        {
            var develop = TaskId("开发任务");
            var issue = TaskId("问题处理");
            var project = api.Data("/api/Project/GetProjectList", new { parameters = new { keyword = "默认项目" } })["data"].Single();
            var projectTask = api.Data("/api/Project/GetProjectTaskList", new { parameters = new { projectId = (string)project["id"] } })["data"].First();

            // Two task items (4 + 2 hours) and one project item (3 hours) give the totals checked
            // after the read.
            var march = (string)api.Data("/api/WeeklyReport/Post", new
            {
                year = 2025, weekOfYear = 10, month = 3, description = "第十周",
                attachedFiles = new[] { new { name = "a.txt", url = "/Resources/a.txt" } },
                weeklyReportItem_Task = new object[]
                {
                    new { taskId = develop, date = "2025-03-03", year = 2025, month = 3, spentTime = 4, numericalOrder = 1, content = "编码" },
                    new { taskId = issue, date = "2025-03-04", year = 2025, month = 3, spentTime = 2, numericalOrder = 2 }
                },
                weeklyReportItem_Project = new[]
                {
                    new { projectId = (string)project["id"], projectTaskId = (string)projectTask["id"], date = "2025-03-05", year = 2025, month = 3, spentTime = 3 }
                }
            });
            // An empty project array is sent explicitly, while the May report below omits both
            // item lists.
            var july = (string)api.Data("/api/WeeklyReport/Post", new
            {
                year = 2025, weekOfYear = 30, month = 7,
                weeklyReportItem_Task = new[] { new { taskId = develop, date = "2025-07-21", year = 2025, month = 7, spentTime = 5 } },
                weeklyReportItem_Project = new object[0]
            });

            var may = (string)api.Data("/api/WeeklyReport/Post", new { year = 2025, weekOfYear = 20, month = 5 });

            var report = api.Data("/api/WeeklyReport/GetWeeklyReport?id=" + march);
            // The server derives the week bounds from year and weekOfYear: ISO week 10 of 2025
            // runs from Monday 3 March to Sunday 9 March.
            Assert.Equal("2025-03-03 00:00:00", (string)report["monday"]);
            Assert.Equal("2025-03-09 00:00:00", (string)report["sunday"]);
            Assert.Equal(6f, (float)report["weeklyReportItem_Task_SpentTime"]);
            Assert.Equal(3f, (float)report["weeklyReportItem_Project_SpentTime"]);
            Assert.Equal("a.txt", (string)report["attachedFiles"].Single()["name"]);
            Assert.Equal("管理员", (string)report["userName"]);

            // Edit: the first task item changes, the second is dropped, a new one is added.
            var kept = (JObject)report["weeklyReportItem_Task"].Single(i => (string)i["taskId"] == develop);
            // The item object read back is re-sent with its hours raised from 4 to 6. The second
            // task item is replaced by a new one of 1 hour, so the total becomes 6 + 1 = 7.
            kept["spentTime"] = 6;
            var edited = JObject.FromObject(new { id = march, year = 2025, weekOfYear = 10, month = 3, description = "改过" });
            edited["weeklyReportItem_Task"] = new JArray(kept, JObject.FromObject(new { taskId = issue, date = "2025-03-06", year = 2025, month = 3, spentTime = 1 }));
            edited["weeklyReportItem_Project"] = report["weeklyReportItem_Project"];
            // Posting with an id updates in place and returns the same id rather than creating a
            // report.
            Assert.Equal(march, (string)api.Data("/api/WeeklyReport/Post", edited));

            report = api.Data("/api/WeeklyReport/GetWeeklyReport?id=" + march);
            Assert.Equal("改过", (string)report["description"]);
            Assert.Equal(new[] { 1f, 6f }, report["weeklyReportItem_Task"].Select(i => (float)i["spentTime"]).OrderBy(h => h));
            Assert.Equal(7f, (float)report["weeklyReportItem_Task_SpentTime"]);
            Assert.Equal(3f, (float)report["weeklyReportItem_Project_SpentTime"]);

            // Year and week pick the July report out of the admin's three.
            var byUser = api.Data("/api/WeeklyReport/GetWeeklyReportByUser", new { userId = (string)api.Admin["id"], year = 2025, weekOfYear = 30 });
            Assert.Equal(july, (string)byUser["id"]);
            Assert.Equal(5f, (float)byUser["weeklyReportItem_Task"].Single()["spentTime"]);

            var list = ListAdminReports();
            Assert.Equal(3, (int)list["pagingInfo"]["totalCount"]);
            // The default order follows the week dates (March, May, July), not posting order
            // (March, July, May).
            Assert.Equal(new[] { march, may, july }, list["data"].Select(r => (string)r["id"]));
            // A start month of 5 with no year keeps May and July, and "Monday desc" reverses them.
            list = ListAdminReports(new Dictionary<string, string> { ["筛选-开始月份"] = "5", ["WithDetails"] = "true" }, "Monday desc");
            Assert.Equal(new[] { july, may }, list["data"].Select(r => (string)r["id"]));
            Assert.Equal("管理员", (string)list["data"][0]["userName"]);
            // The range crosses a year boundary, from December 2024 to March 2025, so only the
            // March report falls inside.
            list = ListAdminReports(new Dictionary<string, string> { ["筛选-开始年份"] = "2024", ["筛选-开始月份"] = "12", ["筛选-截至年份"] = "2025", ["筛选-截至月份"] = "3" });
            Assert.Equal(march, (string)list["data"].Single()["id"]);
            // Post returns the whole response envelope, so an unknown sort column shows up as a
            // false success flag instead of data.
            Assert.False((bool)api.Post("/api/WeeklyReport/GetWeeklyReportList", new { orderBy = "NoSuchColumn" })["successful"]);

            api.Data("/api/WeeklyReport/RemoveWeeklyReport?id=" + july);
            Assert.Equal(new[] { march, may }, ListAdminReports()["data"].Select(r => (string)r["id"]));
            // Deleting the remaining two keeps the three-report count true on the next run.
            api.Data("/api/WeeklyReport/RemoveWeeklyReport?id=" + march);
            api.Data("/api/WeeklyReport/RemoveWeeklyReport?id=" + may);
        }

        [Fact]
        public void PostConditionFollowsTheSettings()
        {
            var now = DateTime.Now;
            var thisWeek = ISOWeek.GetWeekOfYear(now);
            string url(int year, int week) => $"/api/WeeklyReport/GetWeeklyReportPostConditionResult?year={year}&weekOfYear={week}";
            // Under condition 0, a week from two years back is still accepted.
            Assert.True((bool)api.Data(url(now.Year - 2, 1)));

            SetPostCondition(2);
            try
            {
                Assert.False((bool)api.Data(url(now.Year - 2, 1)));
                Assert.True((bool)api.Data(url(now.Year, thisWeek)));
            }
            finally
            {
                // Runs even when an assertion fails, putting back the value the first assertion
                // ran under.
                SetPostCondition(0);
            }
        }

        /// <summary>
        /// Bypasses the API and writes through a fresh scope of the test server's services. Single
        /// requires exactly one settings row.
        /// </summary>
        private void SetPostCondition(int condition)
        {
            using var scope = api.Factory.Services.CreateScope();
            var entities = scope.ServiceProvider.GetRequiredService<Entities>();
            entities.Settings.Single().WeeklyReportPostCondition = condition;
            entities.SaveChanges();
        }
    }
}
