using System;
using System.Collections.Generic;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 按人员分组的任务耗时
    /// </summary>
    public class TaskSpentTimeByUser
    {
        /// <summary>
        /// Starts UserItemList as an empty list, so a new instance can have users added without a
        /// null check. A deserializer may still overwrite it, and an explicit null in the payload
        /// leaves it null.
        /// </summary>
        public TaskSpentTimeByUser()
        {
            this.UserItemList = new List<TaskSpentTimeByUser_UserItem>();
        }

        /// <summary>
        /// 任务Id
        /// </summary>
        public Guid TaskId { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 人员列表
        /// </summary>
        public List<TaskSpentTimeByUser_UserItem> UserItemList { get; set; }

        /// <summary>
        /// 耗时
        /// </summary>
        public float SpentTime { get; set; }
    }

    /// <summary>
    /// 人员列表元素
    /// </summary>
    public class TaskSpentTimeByUser_UserItem
    {
        /// <summary>
        /// 人员Id
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 人员名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 花费时间
        /// </summary>
        public float SpentTime { get; set; }
    }
}
