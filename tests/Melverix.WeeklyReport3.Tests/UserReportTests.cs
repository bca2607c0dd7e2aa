/*
 * Checks the per-user reports over the data from ReportData: one user's week, weekly and daily
 * breakdowns, totals in a range, and which users posted in each week of a month. Each expected
 * number is summed by hand from the reports that ReportData posts for users A and B. The helpers
 * wrap the filter in a "parameters" object, pick a table row by its user id column, and check that
 * a request is refused with an exact message.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    /// <summary>
    /// Per-user reports over the reports of <see cref="ReportData"/>.
    /// </summary>
    [Collection("api")]
    public class UserReportTests
    {
        private readonly ApiFixture api;
        private readonly ReportData data;

        public UserReportTests(ApiFixture api)
        {
            this.api = api;
            data = ReportData.Get(api);
        }

        private JToken List(string path, object parameters)
        {
            return api.Data("/api/Report/" + path, new { parameters })["data"];
        }

        /// <summary>
        /// Single throws unless exactly one row has this user id.
        /// </summary>
        private JToken Row(string path, object parameters, string userId)
        {
            return List(path, parameters).Single(r => (string)r["用户Id"] == userId);
        }

        /// <summary>
        /// Checks the exact refusal text as well as the failed flag.
        /// </summary>
        private void Refused(string path, object parameters, string message)
        {
            var result = api.Post("/api/Report/" + path, new { parameters });
            Assert.False((bool)result["successful"]);
            Assert.Equal(message, (string)result["message"]);
        }

        [Fact]
        public void WeeklySpentTimeOfOneUser()
        {
            var week = api.Data("/api/Report/GetWeeklyReportSpentTimeByUser", new { userId = data.UserA, year = 2024, weekOfYear = 2 });
            Assert.Equal("报表用户甲", (string)week["userName"]);
            // Week 2 of 2024 starts on Monday 2024-01-08.
            Assert.Equal("2024-01-08 00:00:00", (string)week["monday"]);
            // User A's only project hours that week are the 3 on 01-10.
            Assert.Equal(3f, (float)week["weeklyReportItem_Project_SpentTime"]);
            Assert.Equal(new[] { "开发任务:4", "问题处理:2" }, week["weeklyReportSpentTime_Task"].Select(t => t["taskName"] + ":" + t["spentTime"]).OrderBy(t => t));
            Assert.Equal("报表项目一:3", week["weeklyReportSpentTime_Project"].Select(t => t["projectName"] + ":" + t["spentTime"]).Single());
        }

        [Fact]
        public void SpentTimeGroupedByUserAndWeekAndItsTable()
        {
            // scope 0 at the root organization takes in child organizations too, which is where
            // both report users are.
            var parameters = new { organizationId = data.RootId, scope = 0, startYear = 2024, endYear = 2024 };
            var users = List("GetWeeklyReportSpentTimeListGroupByUserAndWeek", parameters);
            var userA = users.Single(u => (string)u["userId"] == data.UserA);
            // The test expects exactly the two report users in this result.
            Assert.Equal(2, users.Count());
            // User A reported in weeks 2 and 10, whose Mondays are 01-08 and 03-04.
            Assert.Equal(new[] { "2024-01-08 00:00:00", "2024-03-04 00:00:00" }, userA["weeklyReportSpentTime"].Select(w => (string)w["monday"]));

            var row = Row("GetWeeklyReportSpentTimeDataTableGroupByUserAndWeek", parameters, data.UserA);
            // Table columns are named by the week's Monday plus "项目耗时" for project hours, or plus
            // the task name.
            Assert.Equal("3", (string)row["2024年1月8日项目耗时"]);
            Assert.Equal("4", (string)row["2024年1月8日开发任务"]);
            Assert.Equal("5", (string)row["2024年3月4日开发任务"]);

            // Dec 2023 to Jan 2024 keeps only user A's week starting 01-08 and drops the March
            // week.
            var acrossYears = new { organizationId = data.RootId, scope = 0, startYear = 2023, startMonth = 12, endYear = 2024, endMonth = 1 };
            userA = List("GetWeeklyReportSpentTimeListGroupByUserAndWeek", acrossYears).Single(u => (string)u["userId"] == data.UserA);
            Assert.Equal("2024-01-08 00:00:00", (string)userA["weeklyReportSpentTime"].Single()["monday"]);

            // Without scope the list is refused.
            Refused("GetWeeklyReportSpentTimeListGroupByUserAndWeek", new { organizationId = data.RootId }, "scope参数不能为空！");
        }

        [Fact]
        public void DailySpentTimeOfATaskAndItsTable()
        {
            // The keyword matches both report users, and the range is the week of 01-08 to 01-14.
            var parameters = new { keyword = "报表用户", taskId = data.Develop, startDate = "2024-01-08", endDate = "2024-01-14" };
            var userA = List("GetDailyWeeklyReportSpentTimeListGroupByUserAndTaskType", parameters).Single(u => (string)u["userId"] == data.UserA);
            Assert.Equal("报表一部", (string)userA["organizationName"]);
            // One entry per day of the seven-day range, including days without hours.
            Assert.Equal(7, userA["dailyTaskSpentTime"].Count());
            // Index 0 is Monday 01-08, where user A logged 4 develop hours with the content "做了4".
            var monday = userA["dailyTaskSpentTime"][0]["weeklyReportSpentTime_Task"].Single();
            Assert.Equal(4f, (float)monday["spentTime"]);
            Assert.Equal("做了4", (string)monday["content"]);

            var row = List("GetDailyWeeklyReportSpentTimeDataTableGroupByUserAndTaskType", parameters)
                .Single(r => (string)r["用户Id"] == data.UserB);
            // User B's develop hours on 01-08 and their content are given in a pair of columns per
            // day.
            Assert.Equal("3", (string)row["任务耗时:2024年1月8日"]);
            Assert.Equal("做了3", (string)row["任务耗时:2024年1月8日内容"]);

            // The daily grouping needs a taskId.
            Refused("GetDailyWeeklyReportSpentTimeListGroupByUserAndTaskType", new { startDate = "2024-01-08" }, "taskId不能为空");
        }

        [Fact]
        public void UserReportDataSumsTasksAndProjectsInTheRange()
        {
            var report = api.Data("/api/Report/GetUserReportData", new { userId = data.UserA, startDate = "2024-01-01", endDate = "2024-01-10" });
            // User A's task hours up to 01-10 are develop 4 plus issue 2; the 3 project hours on
            // 01-10 are counted apart.
            Assert.Equal(6f, (float)report["taskSpentTime"]);
            Assert.Equal(3f, (float)report["projectSpentTime"]);
            Assert.Equal(9f, (float)report["spentTime"]);
        }

        [Fact]
        public void SpentTimeGroupedByUserAndItsTable()
        {
            // scope 1 keeps only organization A itself, which has user A alone.
            var parameters = new { organizationId = data.OrganizationA, scope = 1, startYear = 2024, endYear = 2024 };
            var userA = List("GetWeeklyReportSpentTimeListGroupByUser", parameters).Single();
            // User A's task hours are 4 + 2 + 5 = 11 and project hours are 3 + 1 = 4, 15 in all.
            Assert.Equal(11f, (float)userA["totalTaskSpentTime"]);
            Assert.Equal(4f, (float)userA["totalProjectTime"]);
            Assert.Equal(15f, (float)userA["totalSpentTime"]);
            // The project share is 4 / 15, about 0.26667, compared to five decimal places.
            Assert.Equal(4f / 15, (float)userA["projectSpentTimePrecent"], 5);
            Assert.Equal(9f, (float)userA["weeklyReportSpentTime_Task"].Single(t => (string)t["taskName"] == "开发任务")["spentTime"]);
            var acrossYears = new { organizationId = data.OrganizationA, scope = 1, startYear = 2023, startMonth = 12, endYear = 2024, endMonth = 1 };
            // Dec 2023 to Jan 2024 keeps only week 2: 6 task hours plus 3 project hours.
            Assert.Equal(9f, (float)List("GetWeeklyReportSpentTimeListGroupByUser", acrossYears).Single()["totalSpentTime"]);

            var row = Row("GetWeeklyReportSpentTimeDataTableGroupByUser", parameters, data.UserA);
            Assert.Equal("9", (string)row["任务耗时:开发任务"]);
            Assert.Equal("15", (string)row["合计耗时"]);

            // Any scope other than 0 or 1 is refused with this message.
            Refused("GetWeeklyReportSpentTimeListGroupByUser", new { organizationId = data.RootId, scope = 2 }, "scope必须为0(包含子部门)或1(不包含)");
        }

        [Fact]
        public void UserSpentTimeTable()
        {
            // The end date 03-04 takes in user A's 5 develop hours that day but not the 1 project
            // hour on 03-05, so the totals are 4 + 2 + 5 = 11 and 3.
            var row = Row("GetUserSpentTimeDataTable", new { keyword = "报表用户", startDate = "2024-01-01", endDate = "2024-03-04" }, data.UserA);
            Assert.Equal("11", (string)row["所有任务耗时"]);
            Assert.Equal("3", (string)row["所有项目耗时"]);
            Assert.Equal("9", (string)row["任务耗时:开发任务"]);
        }

        [Fact]
        public void WeeklyReportStatusByMonth()
        {
            var weeks = api.Data("/api/Report/GetUserWeeklyReportStatusListByMonth", new { year = 2024, month = 1, keyword = "报表用户" });
            // January 2024 gives weeks 1 to 4.
            Assert.Equal(new[] { 1, 2, 3, 4 }, weeks.Select(w => (int)w["weekOfYear"]));
            // Both report users posted week 2, so nobody is missing in it; neither posted week 1.
            Assert.Equal(2, weeks[1]["completedUserList"].Count());
            Assert.Empty(weeks[1]["uncompletedUserList"]);
            Assert.Equal(2, weeks[0]["uncompletedUserList"].Count());

            // A year without a month is refused.
            var result = api.Post("/api/Report/GetUserWeeklyReportStatusListByMonth", new { year = 2024 });
            Assert.Equal("请指定年和月！", (string)result["message"]);
        }
    }
}
