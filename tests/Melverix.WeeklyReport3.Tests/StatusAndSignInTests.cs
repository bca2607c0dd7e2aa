/*
 * Checks the status page, the one-time setup, login and token checks. The fixture records the
 * status text and setup result before any test runs, and the tests compare against those. Login
 * results are compared with the admin user and root organization that setup creates.
 */
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    [Collection("api")]
    public class StatusAndSignInTests
    {
        private readonly ApiFixture api;

        public StatusAndSignInTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void StatusReportsDatabaseAndDomainBeforeAndAfterSetup()
        {
            // Taken before setup: the database is reachable but no local domain exists yet.
            Assert.Contains("数据库有效", api.StatusBeforeSetup);
            Assert.Contains("尚未初始化本地域", api.StatusBeforeSetup);
            Assert.Equal("初始化成功", api.SetupResult);
            // After setup, the live status page reports the default local domain.
            Assert.Contains("具有默认本地域", api.Client.GetStringAsync("/status").Result);
        }

        [Fact]
        public void SecondSetupSaysItIsDone()
        {
            // The fixture has already run setup once, so this call only returns the "already
            // initialized" message.
            Assert.Equal("已经完成初始化，无需要再次初始化", api.Client.GetStringAsync("/status/setup").Result);
        }

        [Fact]
        public void LoginReturnsUserContextRootOrganizationAndSettings()
        {
            // The admin password is given in lower case and still accepted.
            var data = api.Login("admin", ApiFixture.AdminPassword.ToLower())["data"];
            Assert.False(string.IsNullOrEmpty((string)data["userContext"]["token"]));
            Assert.Equal("管理员", (string)data["user"]["name"]);
            Assert.Equal("根组织结构", (string)data["user"]["organizationName"]);
            Assert.Equal("根组织结构", (string)data["rootOrganization"]["name"]);
            // Setup's default setting for the weekly report post condition is 0.
            Assert.Equal(0, (int)data["settings"]["weeklyReportPostCondition"]);
            Assert.Equal("http://127.0.0.1:8080/", (string)data["webAddress"]);
        }

        [Theory]
        [InlineData("admin", "WRONG")]
        [InlineData("", "WRONG")]
        public void LoginRefusesWrongPasswordAndEmptyAccount(string account, string password)
        {
            var result = api.Login(account, password);
            Assert.False((bool)result["successful"]);
            Assert.Equal("用户名或密码不正确", (string)result["message"]);
        }

        [Fact]
        public void ProtectedEndpointNeedsAValidTokenAndLogoutEndsIt()
        {
            // The fixture's own call to a protected endpoint succeeds.
            api.Data("/api/Task/GetTaskList");
            // No token and an unknown token are both refused.
            Assert.False((bool)api.Post("/api/Task/GetTaskList", null, null)["successful"]);
            Assert.False((bool)api.Post("/api/Task/GetTaskList", null, "no-such-token")["successful"]);

            var token = (string)api.Login("admin", ApiFixture.AdminPassword)["data"]["userContext"]["token"];
            Assert.True((bool)api.Post("/api/Task/GetTaskList", null, token)["successful"]);
            Assert.True((bool)api.Post("/api/UserContext/Logout", null, token)["successful"]);
            var refused = api.Post("/api/Task/GetTaskList", null, token);
            // After logout the same token is refused with the "not logged in or login expired"
            // message.
            Assert.False((bool)refused["successful"]);
            Assert.Equal("未登录或登录已过期，请重新登录", (string)refused["message"]);
        }
    }
}
