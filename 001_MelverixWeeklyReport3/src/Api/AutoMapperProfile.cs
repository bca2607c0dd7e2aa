/*
 * Defines AutoMapper maps between the entity models and the API DTOs. Inbound DTOs map onto
 * entities, and entities map onto full output, list, tree and simple views. Most maps copy members
 * whose names match. Explicit member rules flatten related entities into name fields, and use an
 * empty string when the related entity is null. Weekly report attachments are a JSON string on the
 * entity and a typed list on the DTOs, converted with Newtonsoft.Json in both directions.
 */
using AutoMapper;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using System.Collections.Generic;
using System.Linq;

namespace Melverix.WeeklyReport3.Api
{
    /// <summary>
    /// AutoMapper 配置
    /// </summary>
    public class AutoMapperProfile : Profile
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AutoMapperProfile()
        {
            // 用户请求上下文类
            CreateMap<Infrastructure.UserContext, UserContextDto>();

            // 字典表类
            CreateMap<DictionaryInDto, Dictionary>();
            CreateMap<Dictionary, DictionaryOutDto>();
            // Both Dictionary output shapes rely only on name matching, so any DTO member without
            // a same-named source member keeps its default value.
            CreateMap<Dictionary, DictionaryWithItemOutDto>();

            // 字典项
            CreateMap<DictionaryItemInDto, DictionaryItem>();
            CreateMap<DictionaryItem, DictionaryItemOutDto>();

            // 领域
            CreateMap<Domain, DomainDto>();
            // Each CreateMap covers one direction only, so a member rule added to one of these
            // paired maps does not apply to its reverse.
            CreateMap<DomainDto, Domain>();

            // 系统设置
            CreateMap<Settings, SettingsDto>();
            CreateMap<SettingsDto, Settings>();

            // 组织机构
            CreateMap<Organization, OrganizationOutDto>();
            // Inbound maps without member rules copy only the same-named members of the DTO onto
            // the entity.
            CreateMap<OrganizationInDto, Organization>();
            // Lable is spelled exactly as the tree node DTO declares it. Renaming either side
            // breaks this lambda at compile time rather than silently dropping the label.
            CreateMap<Organization, OrganizationTreeNodeDto>().ForMember(s => s.Lable, o => o.MapFrom(s => s.Name));

            // 项目类
            CreateMap<Project, ProjectOutDto>()
                .ForMember(s => s.OwnerUserName, o => o.MapFrom(s => s.OwnerUser == null ? string.Empty : s.OwnerUser.Name))
                .ForMember(s => s.StatusText, o => o.MapFrom(s => s.Status == null ? string.Empty : s.Status.Text));
            CreateMap<ProjectInDto, Project>();

            // 项目类型
            CreateMap<ProjectType, ProjectTypeOutDto>();
            CreateMap<ProjectTypeInDto, ProjectType>();

            // 项目的工作
            CreateMap<ProjectTask, ProjectTaskOutDto>();
            CreateMap<ProjectTaskInDto, ProjectTask>();

            // 角色
            CreateMap<Role, RoleOutDto>();
            CreateMap<Role, RoleBaseInfoOutDto>();
            CreateMap<RoleBaseInfoInDto, Role>();


            CreateMap<RoleAuthorization, RoleAuthorizationDto>();
            // Join entities between roles and their authorizations or users map in both directions
            // with plain name matching.
            CreateMap<RoleAuthorizationDto, RoleAuthorization>();

            CreateMap<RoleUser, RoleUserDto>();
            CreateMap<RoleUserDto, RoleUser>();

            // 工作类
            CreateMap<Models.Task, TaskOutDto>();
            // The type is qualified as Models.Task so that it names the entity rather than another
            // type called Task.
            CreateMap<TaskInDto, Models.Task>();

            // 用户类
            CreateMap<User, UserOutDto>()
                .ForMember(s => s.OrganizationName, o => o.MapFrom(s => s.Organization == null ? string.Empty : s.Organization.Name))
                .ForMember(s => s.Role, o => o.MapFrom(s => s.RoleUser == null ? null : s.RoleUser.Select(t => t.Role)));
            // In UserOutDto above, Role is projected from each RoleUser entry's Role, and a null
            // RoleUser collection gives null rather than an empty list. The simple and list views
            // below keep only the organization-name fallback.
            CreateMap<User, UserSimpleOutDto>()
                .ForMember(s => s.OrganizationName, o => o.MapFrom(s => s.Organization == null ? string.Empty : s.Organization.Name));
            CreateMap<User, UserInListDto>()
                .ForMember(s => s.OrganizationName, o => o.MapFrom(s => s.Organization == null ? string.Empty : s.Organization.Name));
            CreateMap<UserInDto, User>();

            // 周报
            CreateMap<WeeklyReport, WeeklyReportOutDto>()
                .ForMember(s => s.OrganizationName, o => o.MapFrom(s => s.Organization == null ? string.Empty : s.Organization.Name))
                .ForMember(s => s.UserName, o => o.MapFrom(s => s.User == null ? string.Empty : s.User.Name))
                .ForMember(s => s.AttachedFiles, op => op.MapFrom(s => s.AttachedFiles == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<List<WeeklyReportAttachedFilesItem>>(s.AttachedFiles)));
            // The date-grouped view uses the same name fallbacks as the full output and likewise
            // turns the stored AttachedFiles text back into a list.
            CreateMap<WeeklyReport, WeeklyReportGroupByDate>()
                .ForMember(s => s.OrganizationName, o => o.MapFrom(s => s.Organization == null ? string.Empty : s.Organization.Name))
                .ForMember(s => s.UserName, o => o.MapFrom(s => s.User == null ? string.Empty : s.User.Name))
                .ForMember(s => s.AttachedFiles, op => op.MapFrom(s => s.AttachedFiles == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<List<WeeklyReportAttachedFilesItem>>(s.AttachedFiles)));
            // The list view has no AttachedFiles rule, so it skips the JSON parse that the full
            // and date-grouped outputs perform. For example, a report with a null User and an
            // Organization named Sales gives an empty UserName and an OrganizationName of Sales.
            CreateMap<WeeklyReport, WeeklyReportInListDto>()
                .ForMember(s => s.OrganizationName, o => o.MapFrom(s => s.Organization == null ? string.Empty : s.Organization.Name))
                .ForMember(s => s.UserName, o => o.MapFrom(s => s.User == null ? string.Empty : s.User.Name));
            // Attached files are stored as one JSON string built with Newtonsoft.Json; a null list
            // stays null rather than becoming the text "null". The output maps above turn that
            // string back into a list.
            CreateMap<WeeklyReportInDto, WeeklyReport>()
                .ForMember(s => s.AttachedFiles, op => op.MapFrom(s => s.AttachedFiles == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(s.AttachedFiles)));

            // 周报选择的工作
            CreateMap<WeeklyReportItem_Task, WeeklyReportItem_TaskOutDto>()
                .ForMember(s => s.TaskName, o => o.MapFrom(s => s.Task == null ? string.Empty : s.Task.Name));
            CreateMap<WeeklyReportItem_TaskInDto, WeeklyReportItem_Task>();

            // 周报选择的项目
            CreateMap<WeeklyReportItem_Project, WeeklyReportItem_ProjectOutDto>()
                .ForMember(s => s.ProjectName, o => o.MapFrom(s => s.Project == null ? string.Empty : s.Project.Name))
                .ForMember(s => s.ProjectSerialNumber, o => o.MapFrom(s => s.Project == null ? string.Empty : s.Project.SerialNumber))
                .ForMember(s => s.ProjectTaskName, o => o.MapFrom(s => s.ProjectTask == null ? string.Empty : s.ProjectTask.Name));
            // The output map above flattens Project and ProjectTask separately. An item that has a
            // Project but no ProjectTask keeps the project name and serial number, with an empty
            // ProjectTaskName.
            CreateMap<WeeklyReportItem_ProjectInDto, WeeklyReportItem_Project>();
        }
    }
}
