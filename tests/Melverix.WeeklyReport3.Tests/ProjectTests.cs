/*
 * Checks project, project task and project type maintenance through the API, starting from the
 * default project that setup leaves. Each test creates its own records with names that no other
 * test uses, then finds their ids again by keyword search. Projects and project tasks are removed
 * and recovered. Project types are removed and then can no longer be fetched.
 */
using System.Linq;
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    /// <summary>
    /// Shares the fixture with the other "api" classes, so the database also holds their records.
    /// </summary>
    [Collection("api")]
    public class ProjectTests
    {
        private readonly ApiFixture api;

        public ProjectTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void SetupLeavesADefaultProjectWithTheDefaultTasks()
        {
            // Setup's default project must be found by name exactly once.
            var project = api.Data("/api/Project/GetProjectList", new { parameters = new { keyword = "默认项目" } })["data"].Single();
            var tasks = api.Data("/api/Project/GetProjectTaskList", new { parameters = new { projectId = (string)project["id"] } })["data"];
            // Sorted before comparing, because the test expects these three default task names in
            // any order.
            Assert.Equal(new[] { "任务协调", "开发任务", "问题处理" }, tasks.Select(t => (string)t["name"]).OrderBy(n => n));
        }

        [Fact]
        public void ProjectJobs()
        {
            var adminId = (string)api.Admin["id"];
            // The admin is set as owner so that the owner's name can be read back later.
            api.Data("/api/Project/CreateProject", new { name = "项目甲", serialNumber = "P-1", ownerUserId = adminId });
            // A second project with the same name is refused even though its serial number
            // differs.
            Assert.Equal("已经存在相同名称的项目", (string)api.Post("/api/Project/CreateProject", new { name = "项目甲", serialNumber = "P-2" })["message"]);

            // CreateProject's result is not used; the id is found through a keyword search
            // instead.
            var id = (string)api.Data("/api/Project/GetProjectList", new { parameters = new { keyword = "项目甲" } })["data"].Single()["id"];
            var project = api.Data("/api/Project/GetProject?id=" + id);
            // The owner's display name is filled in from ownerUserId.
            Assert.Equal("管理员", (string)project["ownerUserName"]);

            api.Data("/api/Project/UpdateProject", new { id, name = "项目乙", serialNumber = "P-9" });
            project = api.Data("/api/Project/GetProject?id=" + id);
            Assert.Equal("P-9", (string)project["serialNumber"]);

            // Removal hides the project from the default list, but includeDeleted still counts it,
            // so the record is kept.
            api.Data("/api/Project/RemoveProject?id=" + id);
            Assert.Equal(0, (int)api.Data("/api/Project/GetProjectList", new { parameters = new { keyword = "项目乙" } })["pagingInfo"]["totalCount"]);
            Assert.Equal(1, (int)api.Data("/api/Project/GetProjectList", new { parameters = new { keyword = "项目乙", includeDeleted = true } })["pagingInfo"]["totalCount"]);
            api.Data("/api/Project/RecoverProject?id=" + id);
            // Recovery clears the removed flag on the same id.
            Assert.False((bool)api.Data("/api/Project/GetProject?id=" + id)["removed"]);
        }

        [Fact]
        public void ProjectTaskJobs()
        {
            api.Data("/api/Project/CreateProject", new { name = "项目丙", serialNumber = "P-3" });
            var projectId = (string)api.Data("/api/Project/GetProjectList", new { parameters = new { keyword = "项目丙" } })["data"].Single()["id"];

            api.Data("/api/Project/CreateProjectTask", new { projectId, name = "需求分析" });
            // A new project starts with no tasks, so the one just created is the only item.
            var id = (string)api.Data("/api/Project/GetProjectTaskList", new { parameters = new { projectId } })["data"].Single()["id"];
            api.Data("/api/Project/UpdateProjectTask", new { id, projectId, name = "需求评审" });
            Assert.Equal("需求评审", (string)api.Data("/api/Project/GetProjectTask?id=" + id)["name"]);

            api.Data("/api/Project/RemoveProjectTask?id=" + id);
            // A removed task no longer appears in its project's task list.
            Assert.Empty(api.Data("/api/Project/GetProjectTaskList", new { parameters = new { projectId } })["data"]);
            api.Data("/api/Project/RecoverProjectTask?id=" + id);
            Assert.Single(api.Data("/api/Project/GetProjectTaskList", new { parameters = new { projectId } })["data"]);
        }

        [Fact]
        public void ProjectTypeJobs()
        {
            api.Data("/api/Project/CreateProjectType", new { name = "实施类" });
            var id = (string)api.Data("/api/Project/GetProjectTypeList", new { parameters = new { keyword = "实施类" } })["data"].Single()["id"];
            api.Data("/api/Project/UpdateProjectType", new { id, name = "运维类" });
            Assert.Equal("运维类", (string)api.Data("/api/Project/GetProjectType?id=" + id)["name"]);

            api.Data("/api/Project/RemoveProjectType?id=" + id);
            // Once removed, a project type is fetched as null rather than flagged, unlike
            // projects.
            Assert.Null(api.Data("/api/Project/GetProjectType?id=" + id).ToObject<object>());
            Assert.Equal(0, (int)api.Data("/api/Project/GetProjectTypeList", new { parameters = new { keyword = "运维类" } })["pagingInfo"]["totalCount"]);
        }
    }
}
