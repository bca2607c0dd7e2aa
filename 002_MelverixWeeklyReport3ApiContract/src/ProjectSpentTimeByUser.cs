/*
 * Project spent-time summary broken down by user: project Id, name and number, the project total,
 * and each user's hours. SpentTime is not computed from UserItemList; whoever fills the object
 * sets both.
 */
using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>统计：项目工时-按人</summary>
    public class ProjectSpentTimeByUser
    {
        public ProjectSpentTimeByUser() {
            // Starts empty rather than null, so user items can be added at once; the public setter
            // can still replace it.
            this.UserItemList = new List<ProjectSpentTimeByUser_UserItem>();
        }

        /// <summary>项目Id</summary>
        public Guid ProjectId { get; set; }
        /// <summary>项目名称</summary>
        public string ProjectName { get; set; }
        /// <summary>项目编号</summary>
        public string ProjectNumber { get; set; }

        /// <summary>用户列表</summary>
        public List<ProjectSpentTimeByUser_UserItem> UserItemList { get; set; }

        /// <summary>统计：项目工时</summary>
        public float SpentTime { get; set; }
    }

    /// <summary>统计：项目工时-按人</summary>
    public class ProjectSpentTimeByUser_UserItem
    {
        /// <summary>用户的Id</summary>
        public Guid UserId { get; set; }
        /// <summary>用户的名称</summary>
        public string UserName { get; set; }

        /// <summary>用户的工时</summary>
        public float SpentTime { get; set; }
    }
}
