/*
 * Checks user maintenance through the API: create, read, update, soft removal and recovery, paging
 * and filtering, duplicate accounts, password changes, and finding an account and resetting its
 * password by cellphone. Each test creates users with its own account names, through a helper that
 * asserts the create call succeeded and returns the new user as it appears in the user list. The
 * password checks rely on the stored form that GetUser returns and on the result of logging in
 * with the old and new passwords.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    [Collection("api")]
    public class UserTests
    {
        private readonly ApiFixture api;

        public UserTests(ApiFixture api)
        {
            this.api = api;
        }

        /// <summary>
        /// The password is "pw-" plus the account and the name is "用户" plus the account; the list
        /// search is by keyword, so the exact account is chosen among the matches.
        /// </summary>
        private JObject CreateUser(string account, string cellphone)
        {
            var result = api.Post("/api/User/CreateUser", new
            {
                organizationId = (string)api.Admin["organizationId"],
                account,
                password = "pw-" + account,
                name = "用户" + account,
                cellphone
            });
            Assert.True((bool)result["successful"], (string)result["message"]);
            var list = api.Data("/api/User/GetUserList", new { parameters = new { keyword = account } });
            return (JObject)list["data"].Single(u => (string)u["account"] == account);
        }

        [Fact]
        public void CreateReadUpdateListRemoveAndRecoverUser()
        {
            var user = CreateUser("u-crud", "13900000001");
            var id = (string)user["id"];
            // The user was created in the admin's organization, the root organization.
            Assert.Equal("根组织结构", (string)user["organizationName"]);

            var fetched = api.Data("/api/User/GetUser?id=" + id);
            // The password "pw-u-crud" comes back from GetUser in upper case.
            Assert.Equal("PW-U-CRUD", (string)fetched["password"]);
            var createTime = (string)fetched["createTime"];

            // The update sends a different password, which the checks below expect to be left
            // unchanged.
            var update = api.Post("/api/User/UpdateUser", new
            {
                id,
                organizationId = (string)user["organizationId"],
                account = "u-crud",
                password = "ignored",
                name = "改名"
            });
            Assert.True((bool)update["successful"]);
            fetched = api.Data("/api/User/GetUser?id=" + id);
            Assert.Equal("改名", (string)fetched["name"]);
            Assert.Equal("PW-U-CRUD", (string)fetched["password"]);
            // Updating keeps the original create time.
            Assert.Equal(createTime, (string)fetched["createTime"]);

            // Removal hides the user from the default list, but removed = true still finds the
            // user.
            api.Data("/api/User/RemoveUser?id=" + id);
            var list = api.Data("/api/User/GetUserList", new { parameters = new { keyword = "u-crud" } });
            Assert.Equal(0, (int)list["pagingInfo"]["totalCount"]);
            list = api.Data("/api/User/GetUserList", new { parameters = new { keyword = "u-crud", removed = true } });
            Assert.Equal(1, (int)list["pagingInfo"]["totalCount"]);

            api.Data("/api/User/RecoverUser?id=" + id);
            list = api.Data("/api/User/GetUserList", new { parameters = new { keyword = "u-crud" } });
            Assert.Equal(1, (int)list["pagingInfo"]["totalCount"]);
        }

        [Fact]
        public void UserListCountsPagesAndFiltersByOrganization()
        {
            CreateUser("u-page-1", null);
            CreateUser("u-page-2", null);
            // Ordered by Account with one item per page, so page 2 holds u-page-2 and there are
            // two pages.
            var list = api.Data("/api/User/GetUserList", new { pagingInfo = new { currentPage = 2, pageSize = 1 }, parameters = new { keyword = "u-page" }, orderBy = "Account" });
            Assert.Equal(2, (int)list["pagingInfo"]["totalCount"]);
            Assert.Equal(2, (int)list["pagingInfo"]["pageCount"]);
            Assert.Equal("u-page-2", (string)list["data"].Single()["account"]);

            // A random organization id matches no users.
            list = api.Data("/api/User/GetUserList", new { parameters = new { keyword = "u-page", organizationId = Guid.NewGuid() } });
            Assert.Equal(0, (int)list["pagingInfo"]["totalCount"]);
            // organizationChildren at the root takes in both users created in the root
            // organization.
            list = api.Data("/api/User/GetUserList", new { parameters = new { keyword = "u-page", organizationChildren = (string)api.Admin["organizationId"] } });
            Assert.Equal(2, (int)list["pagingInfo"]["totalCount"]);
        }

        [Fact]
        public void DuplicateAccountIsRefused()
        {
            // The setup account "admin" already exists, so the create is refused.
            var result = api.Post("/api/User/CreateUser", new { organizationId = (string)api.Admin["organizationId"], account = "admin", password = "x", name = "x" });
            Assert.False((bool)result["successful"]);
            Assert.Equal("已经存在相同的账号", (string)result["message"]);
        }

        [Fact]
        public void UpdatePasswordNeedsTheOldOneAndSignInUsesTheNewOne()
        {
            var id = (string)CreateUser("u-pass", null)["id"];
            // A wrong old password is refused.
            var wrong = api.Post("/api/User/UpdatePassword", new { userId = id, oldPassword = "wrong", newPassword = "new" });
            Assert.False((bool)wrong["successful"]);

            api.Data("/api/User/UpdatePassword", new { userId = id, oldPassword = "pw-u-pass", newPassword = "new-pass" });
            // After the change only the new password logs in.
            Assert.True((bool)api.Login("u-pass", "new-pass")["successful"]);
            Assert.False((bool)api.Login("u-pass", "pw-u-pass")["successful"]);
        }

        [Fact]
        public void AccountByCellphoneAndResetPassword()
        {
            CreateUser("u-phone", "13900000002");
            // The token argument is null, so this lookup needs no login.
            var account = api.Post("/api/User/GetAccountByCellphone?cellphone=13900000002", null, null);
            Assert.Equal("u-phone", (string)account["data"]);
            // An unknown cellphone gives a failed result.
            Assert.False((bool)api.Post("/api/User/GetAccountByCellphone?cellphone=13000000000", null, null)["successful"]);

            // An empty validation code is refused.
            var refused = api.Post("/api/UserContext/ResetPassword", new { cellphone = "13900000002", validationCode = "", newPassword = "reset" }, null);
            Assert.False((bool)refused["successful"]);

            // With the code "1234" the reset succeeds, returns the account, and the new password
            // logs in.
            var reset = api.Post("/api/UserContext/ResetPassword", new { cellphone = "13900000002", validationCode = "1234", newPassword = "reset" }, null);
            Assert.Equal("u-phone", (string)reset["data"]["account"]);
            Assert.True((bool)api.Login("u-phone", "reset")["successful"]);
        }
    }
}
