/*
 * Drives the organization, role and task endpoints end to end through the shared fixture. Each
 * test creates data, checks that a duplicate is refused with its message, updates and reads back,
 * then removes and, where the API allows, recovers. All tests share one database that is reset
 * only when the fixture starts, so each test uses names no other test uses, and keyword filters
 * narrow lists to that test's rows.
 */
using System.Linq;
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    [Collection("api")]
    public class OrganizationRoleTaskTests
    {
        private readonly ApiFixture api;

        public OrganizationRoleTaskTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void OrganizationJobs()
        {
            // The admin's organization serves as root; removing it is refused below.
            var rootId = (string)api.Admin["organizationId"];
            api.Data("/api/Organization/CreateOrganization", new { parentId = rootId, name = "研发部", numericalOrder = 2 });
            var duplicate = api.Post("/api/Organization/CreateOrganization", new { parentId = rootId, name = "研发部" });
            Assert.Equal("该父级下已存在此部门组织", (string)duplicate["message"]);

            // parentId plus keyword should leave exactly one row; Single throws if the duplicate
            // had been created after all.
            var child = api.Data("/api/Organization/GetOrganizationList", new { parameters = new { parentId = rootId, keyword = "研发部" } })["data"].Single();
            var childId = (string)child["id"];
            // A unit's path is its parent's path plus its own id, comma-joined: root R and child C
            // give "R,C".
            Assert.Equal(rootId + "," + childId, (string)child["idPath"]);

            // Only the name changes; the same parent and order are sent again.
            api.Data("/api/Organization/UpdateOrganization", new { id = childId, parentId = rootId, name = "研发中心", numericalOrder = 2 });
            Assert.Equal("研发中心", (string)api.Data("/api/Organization/GetOrganization?id=" + childId)["name"]);

            api.Data("/api/Organization/CreateOrganization", new { parentId = childId, name = "测试组" });
            var grandChildId = (string)api.Data("/api/Organization/GetOrganizationList", new { parameters = new { parentId = childId, keyword = "测试组" } })["data"].Single()["id"];
            // The grandchild is removed here so that the tree call with includeRemoved=true has a
            // removed unit to show.
            api.Data("/api/Organization/RemoveOrganization?id=" + grandChildId);
            var tree = api.Data("/api/Organization/GetOrganizationTree?includeRemoved=true");
            // Tree nodes name units under the key "lable", as the API returns it.
            Assert.Contains(tree.Single()["children"].Single(c => (string)c["lable"] == "研发中心")["children"], g => (string)g["lable"] == "测试组");

            // Moving a unit carries its descendants' paths along.
            api.Data("/api/Organization/CreateOrganization", new { parentId = rootId, name = "市场部" });
            var marketId = (string)api.Data("/api/Organization/GetOrganizationList", new { parameters = new { parentId = rootId, keyword = "市场部" } })["data"].Single()["id"];
            // Moving the child from root R to market M changes the grandchild's path from "R,C,G"
            // to "R,M,C,G".
            api.Data("/api/Organization/UpdateOrganization", new { id = childId, parentId = marketId, name = "研发中心", numericalOrder = 2 });
            Assert.Equal(string.Join(",", rootId, marketId, childId, grandChildId), (string)api.Data("/api/Organization/GetOrganization?id=" + grandChildId)["idPath"]);

            Assert.Equal("根节点组织不能删除", (string)api.Post("/api/Organization/RemoveOrganization?id=" + rootId)["message"]);
            // Removal is a flag: the unit can still be fetched and then recovered.
            api.Data("/api/Organization/RemoveOrganization?id=" + childId);
            Assert.True((bool)api.Data("/api/Organization/GetOrganization?id=" + childId)["removed"]);
            api.Data("/api/Organization/RecoverOrganization?id=" + childId);
            Assert.False((bool)api.Data("/api/Organization/GetOrganization?id=" + childId)["removed"]);
        }

        [Fact]
        public void RoleJobs()
        {
            // Creation returns the new role's id as its data.
            var roleId = (string)api.Data("/api/Role/CreateRoleBaseInfo", new { name = "周报管理员" });
            Assert.Equal("已存在相同名称的角色了。", (string)api.Post("/api/Role/CreateRoleBaseInfo", new { name = "周报管理员" })["message"]);

            api.Data("/api/Role/UpdateRoleBaseInfo", new { id = roleId, name = "周报审阅" });
            Assert.Equal("周报审阅", (string)api.Data("/api/Role/GetRoleBaseInfo?id=" + roleId)["name"]);

            api.Data("/api/Role/UpdateRoleAuthorization", new { roleId, roleAuthorization = new[] { new { authorizationKey = "report.read" }, new { authorizationKey = "report.write" } } });
            var role = api.Data("/api/Role/GetRole?id=" + roleId);
            // Keys are sorted before comparing, so the check doesn't depend on the order the API
            // returns them.
            Assert.Equal(new[] { "report.read", "report.write" }, role["roleAuthorization"].Select(a => (string)a["authorizationKey"]).OrderBy(k => k));

            var list = api.Data("/api/Role/GetRoleList", new { parameters = new { keyword = "周报审阅" } });
            // Only the renamed role matches this keyword, so the total must be 1.
            Assert.Equal(1, (int)list["pagingInfo"]["totalCount"]);

            var adminId = (string)api.Admin["id"];
            // Adds the admin to the role by id array; GetUser then lists the role by name.
            api.Data("/api/Role/AddUserListToRole", new { roleId, userIdArray = new[] { adminId } });
            Assert.Contains(api.Data("/api/User/GetUser?id=" + adminId)["role"], r => (string)r["name"] == "周报审阅");
            api.Data($"/api/Role/RemoveUserFormRole?roleId={roleId}&userId={adminId}");
            // Empty requires the admin to hold no other role at all, not just to have lost this
            // one.
            Assert.Empty(api.Data("/api/User/GetUser?id=" + adminId)["role"]);

            api.Data("/api/Role/RemoveRole?id=" + roleId);
            // After RemoveRole the keyword finds nothing, whether the row is deleted or only
            // hidden.
            Assert.Equal(0, (int)api.Data("/api/Role/GetRoleList", new { parameters = new { keyword = "周报审阅" } })["pagingInfo"]["totalCount"]);
        }

        [Fact]
        public void TaskJobs()
        {
            api.Data("/api/Task/CreateTask", new { name = "文档编写" });
            Assert.Equal("已经存在相同名称的Task数据", (string)api.Post("/api/Task/CreateTask", new { name = "文档编写" })["message"]);

            // "Name desc" is accepted, while an unknown column gets the same message GetUserList
            // returns for an order it rejects.
            var task = api.Data("/api/Task/GetTaskList", new { parameters = new { keyword = "文档编写" }, orderBy = "Name desc" })["data"].Single();
            Assert.Equal("排序参数不正确", (string)api.Post("/api/Task/GetTaskList", new { orderBy = "NoSuchColumn" })["message"]);
            var id = (string)task["id"];
            api.Data("/api/Task/UpdateTask", new { id, name = "文档整理" });
            Assert.Equal("文档整理", (string)api.Data("/api/Task/GetTask?id=" + id)["name"]);

            // The removed task drops out of the default list but is still counted when
            // includeDeleted is true, so removal keeps the row.
            api.Data("/api/Task/RemoveTask?id=" + id);
            Assert.Equal(0, (int)api.Data("/api/Task/GetTaskList", new { parameters = new { keyword = "文档整理" } })["pagingInfo"]["totalCount"]);
            Assert.Equal(1, (int)api.Data("/api/Task/GetTaskList", new { parameters = new { keyword = "文档整理", includeDeleted = true } })["pagingInfo"]["totalCount"]);
            api.Data("/api/Task/RecoverTask?id=" + id);
            // Recovery clears the removed flag on the same id.
            Assert.False((bool)api.Data("/api/Task/GetTask?id=" + id)["removed"]);
        }
    }
}
