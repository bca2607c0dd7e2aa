/*
 * Reshapes weekly-report data for display and export. One method regroups a report's task and
 * project items into one bucket per calendar day. A set of extension overloads flattens different
 * spent-time summaries into a DataTable. Each overload works in two passes: the first adds the
 * columns, whether fixed headers or names built from the names, ids or dates in the data, and the
 * second fills rows by rebuilding those same column names. The second pass looks columns up by
 * name, so the name built in both passes must stay identical, or the DataRow indexer throws on a
 * missing column. The only shared state is the static mapper used by the regrouping method.
 */
using AutoMapper;
using ServiceLocation;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Melverix.WeeklyReport3.Api
{
    /// <summary>
    /// Because the class is static and holds extension methods, each ConvertToDataTable overload
    /// can be called as list.ConvertToDataTable(). The compiler picks the overload from the list's
    /// element type.
    /// </summary>
    public static class WeeklyReportHelper
    {
        /// <summary>
        /// Fetched once from ServiceHub when the class is first used, and used only by
        /// ConvertToWeeklyReportGroupByDate. If this call throws, the first use of any member fails
        /// with a TypeInitializationException.
        /// </summary>
        private static IMapper mapper = ServiceHub.GetMapper();

        /// <summary>
        /// 将周报转为周报按日期分组
        /// </summary>
        /// <param name="weeklyReport"></param>
        /// <returns></returns>
        public static WeeklyReportGroupByDate ConvertToWeeklyReportGroupByDate(WeeklyReport weeklyReport)
        {
            // The mapper fills the report-level fields, but the day groups are rebuilt by hand
            // below, so anything the mapping put into WeeklyReportItemGroup is replaced on the
            // next line.
            var dto = mapper.Map<WeeklyReportGroupByDate>(weeklyReport);
            dto.WeeklyReportItemGroup = new List<WeeklyReportGroupByDate_WeeklyReportItem>();

            // Walks day by day from Monday through Sunday inclusive and makes one group per day,
            // even for a day with no items. A Monday-to-Sunday span gives seven groups; if Sunday
            // is earlier than Monday, the list stays empty.
            DateTime dateTime = weeklyReport.Monday;
            while (dateTime <= weeklyReport.Sunday)
            {
                var itemDto = new WeeklyReportGroupByDate_WeeklyReportItem();
                itemDto.Date = dateTime;
                // Both lists are created before filling, so a day with no items carries empty
                // lists rather than null.
                itemDto.WeeklyReportItem_Task = new List<WeeklyReportItem_TaskOutDto>();
                itemDto.WeeklyReportItem_Project = new List<WeeklyReportItem_ProjectOutDto>();

                // Items match a day by exact DateTime equality with the loop value, which keeps
                // Monday's time of day. An item whose Date has a different time part therefore
                // lands in no group. Within a day, items are ordered by NumericalOrder.
                foreach (var task in weeklyReport.WeeklyReportItem_Task.Where(c => c.Date == dateTime).OrderBy(c => c.NumericalOrder))
                {
                    var taskDto = mapper.Map<WeeklyReportItem_TaskOutDto>(task);
                    itemDto.WeeklyReportItem_Task.Add(taskDto);
                }

                // Projects use the same exact-date match and NumericalOrder sort as tasks, but go
                // into their own list.
                foreach (var project in weeklyReport.WeeklyReportItem_Project.Where(c => c.Date == dateTime).OrderBy(c => c.NumericalOrder))
                {
                    var projectDto = mapper.Map<WeeklyReportItem_ProjectOutDto>(project);
                    itemDto.WeeklyReportItem_Project.Add(projectDto);
                }

                dto.WeeklyReportItemGroup.Add(itemDto);
                dateTime = dateTime.AddDays(1);
            }

            return dto;
        }

        /// <summary>
        /// 将 WeeklyReportSpentTimeGroupByUserAndWeek 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<WeeklyReportSpentTimeGroupByUserAndWeek> list)
        {
            #region 构造 table
            // The first pass gathers columns from every user before any row exists, so a week or
            // task seen for only one user still gets a column. Columns added with only a name are
            // string columns, so numbers are stored as text, and cells a user never fills stay
            // DBNull.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("用户Id");
            dataTable.Columns.Add("用户姓名");

            foreach (var item in list)
            {
                foreach (var spentTime in item.WeeklyReportSpentTime)
                {
                    // In this custom format, year, month and day print without leading zeros and
                    // the other characters are copied literally. The result is one project-time
                    // column per distinct week start across all users.
                    string columnName = spentTime.Monday.ToString("yyyy年M月d日项目耗时");

                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }

                    foreach (var taskSpentTime in spentTime.WeeklyReportSpentTime_Task)
                    {
                        // The date text is joined with the task name, so the same task in two
                        // weeks gets two columns. Users who share a task name in the same week
                        // share one column.
                        columnName = spentTime.Monday.ToString("yyyy年M月d日") + taskSpentTime.TaskName;

                        if (!dataTable.Columns.Contains(columnName))
                        {
                            dataTable.Columns.Add(columnName);
                        }
                    }
                }
            }
            #endregion
            #region 构造 table

            // The second pass makes one row per user and writes each value into the column whose
            // name is rebuilt exactly as in the first pass.
            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["用户Id"] = item.UserId;
                dataRow["用户姓名"] = item.UserName;

                foreach (var spentTime in item.WeeklyReportSpentTime)
                {
                    string columnName = spentTime.Monday.ToString("yyyy年M月d日项目耗时");
                    // The week's project total goes into that week's project column.
                    dataRow[columnName] = spentTime.WeeklyReportItem_Project_SpentTime;

                    foreach (var taskSpentTime in spentTime.WeeklyReportSpentTime_Task)
                    {
                        columnName = spentTime.Monday.ToString("yyyy年M月d日") + taskSpentTime.TaskName;
                        // If one week lists the same task name twice, both map to one cell and the
                        // later SpentTime overwrites the earlier one.
                        dataRow[columnName] = taskSpentTime.SpentTime;
                    }
                }
                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 WeeklyReportSpentTimeGroupByUser 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<WeeklyReportSpentTimeGroupByUser> list)
        {
            #region 构造 table
            // Columns are ordered as fixed headers first, then task columns from all users in
            // first-seen order, then five summary columns appended after the loop, so those always
            // sit at the right end.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("用户Id");
            dataTable.Columns.Add("用户姓名");
            dataTable.Columns.Add("项目总时间");

            foreach (var item in list)
            {
                foreach (var spentTime in item.WeeklyReportSpentTime_Task)
                {
                    // The prefix plus the task name is the key, so one task name used by several
                    // users becomes a single shared column.
                    string columnName = "任务耗时:" + spentTime.TaskName;

                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
            }

            dataTable.Columns.Add("任务总耗时");
            dataTable.Columns.Add("总耗时");
            dataTable.Columns.Add("合计耗时");
            dataTable.Columns.Add("项目总耗时占比");
            dataTable.Columns.Add("加班时长占比");

            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["用户Id"] = item.UserId;
                dataRow["用户姓名"] = item.UserName;
                // The project total is summed here from WeeklyReportSpentTime_Project, while the
                // other totals are copied from ready-made properties. An empty project list sums
                // to 0.
                dataRow["项目总时间"] = item.WeeklyReportSpentTime_Project.Sum(c => c.SpentTime);

                foreach (var spentTime in item.WeeklyReportSpentTime_Task)
                {
                    string columnName = "任务耗时:" + spentTime.TaskName;
                    dataRow[columnName] = spentTime.SpentTime;
                }

                dataRow["任务总耗时"] = item.TotalTaskSpentTime;
                // Both this value and the combined total below are copied as provided, not
                // recomputed from the row's cells.
                dataRow["总耗时"] = item.TotalProjectTime;

                dataRow["合计耗时"] = item.TotalSpentTime;
                dataRow["项目总耗时占比"] = item.ProjectSpentTimePrecent;
                dataRow["加班时长占比"] = item.OverWorkTimePrecent;

                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 UserSpentTime 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<UserSpentTime> list)
        {
            #region 构造 table
            // For each user, task columns are added before project columns, so across users the
            // two kinds interleave in first-seen order. The distinct prefixes keep a task and a
            // project of the same name in separate columns.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("用户Id");
            dataTable.Columns.Add("用户姓名");
            dataTable.Columns.Add("所有项目耗时");
            dataTable.Columns.Add("所有任务耗时");

            foreach (var item in list)
            {
                foreach (var task in item.UserSpentTime_Task)
                {
                    string columnName = "任务耗时:" + task.TaskName;

                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }

                foreach (var project in item.UserSpentTime_Project)
                {
                    string columnName = "项目耗时:" + project.ProjectName;

                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
            }
            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["用户Id"] = item.UserId;
                dataRow["用户姓名"] = item.UserName;
                // The two "all" totals come straight from the item's summary properties, not from
                // adding up the per-name cells below.
                dataRow["所有项目耗时"] = item.UserSpentTime_Project_SpentTime;
                dataRow["所有任务耗时"] = item.UserSpentTime_Task_SpentTime;

                foreach (var task in item.UserSpentTime_Task)
                {
                    string columnName = "任务耗时:" + task.TaskName;
                    dataRow[columnName] = task.SpentTime;
                }

                foreach (var project in item.UserSpentTime_Project)
                {
                    string columnName = "项目耗时:" + project.ProjectName;
                    dataRow[columnName] = project.SpentTime;
                }

                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 List<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType> 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<DailyWeeklyReportSpentTimeListGroupByUserAndTaskType> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("用户Id");
            dataTable.Columns.Add("用户姓名");

            foreach (var item in list)
            {
                foreach (var task in item.DailyTaskSpentTime)
                {
                    // Each date gets a pair of columns: one for hours, and the same name with a
                    // suffix appended for the content text.
                    string columnName = "任务耗时:" + task.Date.ToString("yyyy年M月d日");
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                        dataTable.Columns.Add(columnName + "内容");
                    }
                }
                // The break stops after the first entry, so the date columns come only from the
                // first user's DailyTaskSpentTime. Rows below look columns up by name, so every
                // other user's dates must be among these. An empty list gives just the two header
                // columns.
                break;
            }
            #endregion

            #region 构造 table
            foreach (var item in list)
            {
                // A user can have several tasks on one day, so rows are laid out by task index:
                // row i holds the i-th task of every date side by side. For example, two tasks on
                // the first date and three on the second give three rows, and the third row's
                // cells for the first date stay empty.
                var dataRowList = new List<DataRow>();
                foreach (var task in item.DailyTaskSpentTime)
                {
                    for (int i = 0; i < task.WeeklyReportSpentTime_Task.Count; i++)
                    {
                        WeeklyReportSpentTime_Task summaryTask = task.WeeklyReportSpentTime_Task[i];
                        DataRow dataRow;
                        // A row is created only when this index has not been reached on an earlier
                        // date. Otherwise the existing row for that index is reused and gains this
                        // date's pair of cells.
                        if (dataRowList.Count <= i)
                        {
                            dataRow = dataTable.NewRow();
                            dataRowList.Add(dataRow);
                        }
                        else
                        {
                            dataRow = dataRowList[i];
                        }

                        // Id and name are written on every row made for the user, not only the
                        // first, so each row carries them.
                        dataRow["用户Id"] = item.UserId;
                        dataRow["用户姓名"] = item.UserName;

                        var columnName = "任务耗时:" + task.Date.ToString("yyyy年M月d日");
                        dataRow[columnName] = summaryTask.SpentTime;

                        columnName += "内容";
                        // The content column's name is the hours column's name plus the suffix,
                        // matching the pair created in the first pass.
                        dataRow[columnName] = summaryTask.Content;
                    }
                }


                // This adds a row holding only the user id and name. It happens only when the user
                // has no dates or no tasks, so no task row was made.
                if (dataRowList.Count == 0)
                {
                    var dataRow = dataTable.NewRow();
                    dataRow["用户Id"] = item.UserId;
                    dataRow["用户姓名"] = item.UserName;
                    dataTable.Rows.Add(dataRow);
                }

                // Rows are attached only after all dates are processed, which keeps a user's rows
                // together and in task-index order.
                foreach (var data in dataRowList)
                {
                    dataTable.Rows.Add(data);
                }
            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 ProjectSpentTimeByUser 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<ProjectSpentTimeByUser> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("项目Id");
            dataTable.Columns.Add("项目名称");
            dataTable.Columns.Add("项目编号");

            foreach (var item in list)
            {
                foreach (var user in item.UserItemList)
                {
                    var userName = user.UserName + "业务用时";
                    // The user id is appended after the name and suffix, so two users with the
                    // same name stay in separate columns. One user's column is shared by every
                    // project that user worked on.
                    var columnName = userName + user.UserId.ToString();
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
            }
            // SpentTime is added after the per-user columns, so it ends up as the rightmost
            // column.
            dataTable.Columns.Add("SpentTime");
            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["项目Id"] = item.ProjectId;
                dataRow["项目名称"] = item.ProjectName;
                dataRow["项目编号"] = item.ProjectNumber;
                // The project's overall total is copied as given, separate from the per-user
                // cells.
                dataRow["SpentTime"] = item.SpentTime;

                foreach (var user in item.UserItemList)
                {
                    var userName = user.UserName + "业务用时";
                    string columnName = userName + user.UserId.ToString();
                    dataRow[columnName] = user.SpentTime;
                }


                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 TaskSpentTimeByUser 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<TaskSpentTimeByUser> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("任务Id");
            dataTable.Columns.Add("任务名称");

            foreach (var item in list)
            {
                foreach (var user in item.UserItemList)
                {
                    var userName = user.UserName + "耗时:";
                    // Same naming rule as the project overload, but with a different suffix ending
                    // in a colon before the id.
                    var columnName = userName + user.UserId.ToString();
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
            }
            // As in the project overload, the total column is added last, after every user column.
            dataTable.Columns.Add("SpentTime");
            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["任务Id"] = item.TaskId;
                dataRow["任务名称"] = item.TaskName;
                dataRow["SpentTime"] = item.SpentTime;

                foreach (var user in item.UserItemList)
                {
                    var userName = user.UserName + "耗时:";
                    string columnName = userName + user.UserId.ToString();
                    dataRow[columnName] = user.SpentTime;
                }


                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 UserSpentTimeGroupByProject 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<UserSpentTimeGroupByProject> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("用户Id");
            dataTable.Columns.Add("用户姓名");
            dataTable.Columns.Add("组织Id");
            dataTable.Columns.Add("组织名称");
            dataTable.Columns.Add("总用时(小时)");

            foreach (var item in list)
            {
                foreach (var task in item.Task)
                {
                    // Task columns are keyed by name, suffix and task id, so tasks that share a
                    // name but have different ids stay apart.
                    var columnName = task.Name + "业务用时" + task.Id.ToString();
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
            }
            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["用户Id"] = item.UserId;
                dataRow["用户姓名"] = item.UserName;
                dataRow["组织Id"] = item.OrganizationId;
                dataRow["组织名称"] = item.OrganizationName;
                dataRow["总用时(小时)"] = item.SpentTime;

                foreach (var task in item.Task)
                {
                    string columnName = task.Name + "业务用时" + task.Id.ToString();
                    // Each user's hours go into the shared column of each task they have. Tasks a
                    // user lacks stay DBNull in that row.
                    dataRow[columnName] = task.SpentTime;
                }


                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 OrganizationSpentTimeGroupByProject 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<OrganizationSpentTimeGroupByProject> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("组织Id");
            dataTable.Columns.Add("组织名称");
            dataTable.Columns.Add("总用时(小时)");

            foreach (var item in list)
            {
                foreach (var task in item.Task)
                {
                    // Uses the same task-column rule as the user overload, but each row here is
                    // one organization.
                    var columnName = task.Name + "业务用时" + task.Id.ToString();
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
            }
            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["组织Id"] = item.OrganizationId;
                dataRow["组织名称"] = item.OrganizationName;
                dataRow["总用时(小时)"] = item.SpentTime;

                foreach (var task in item.Task)
                {
                    string columnName = task.Name + "业务用时" + task.Id.ToString();
                    dataRow[columnName] = task.SpentTime;
                }


                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 MonthlySpentTimeGroupByProject 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<MonthlySpentTimeGroupByProject> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("项目Id");
            dataTable.Columns.Add("项目名称");
            dataTable.Columns.Add("项目编号");
            dataTable.Columns.Add("总用时(小时)");

            // Month columns come only from the first entry's MonthList, and this check guards that
            // list[0] access. An empty list gives just the four header columns and no rows.
            if (list.Count > 0)
            {
                foreach (var item in list[0].MonthList)
                {
                    // The year and month numbers print without padding, joined with literal unit
                    // characters, so each distinct year-month pair maps to one column.
                    var columnName = item.Year.ToString() + "年" + item.Month.ToString() + "月";
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
                #endregion
                #region 构造 table

                foreach (var item in list)
                {
                    var dataRow = dataTable.NewRow();
                    dataRow["项目Id"] = item.ProjectId;
                    dataRow["项目名称"] = item.ProjectName;
                    dataRow["项目编号"] = item.ProjectSerialNumber;
                    dataRow["总用时(小时)"] = item.SpentTime;

                    foreach (var month in item.MonthList)
                    {
                        string columnName = month.Year.ToString() + "年" + month.Month.ToString() + "月";
                        // Months are written without checking that the column exists, so each
                        // project's months must be among the first project's months.
                        dataRow[columnName] = month.SpentTime;
                    }


                    dataTable.Rows.Add(dataRow);

                }
            }

            #endregion

            return dataTable;
        }


        /// <summary>
        /// 将 MonthlySpentTime 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<MonthlySpentTime> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            // There are no fixed columns here: one column per distinct year-month in the list, in
            // first-seen order. An empty list gives a table with no columns and the single row
            // below.
            foreach (var item in list)
            {
                var columnName = item.Year.ToString() + "年" + item.Month.ToString() + "月";
                if (!dataTable.Columns.Contains(columnName))
                {
                    dataTable.Columns.Add(columnName);
                }
            }
            #endregion
            #region 构造 table

            // The single row is attached before it is filled. Because it already belongs to the
            // table, the assignments below write straight into it. Entries with the same year and
            // month share one column, and the later SpentTime overwrites the earlier one.
            var dataRow = dataTable.NewRow();

            dataTable.Rows.Add(dataRow);

            foreach (var item in list)
            {
                string columnName = item.Year.ToString() + "年" + item.Month.ToString() + "月";
                dataRow[columnName] = item.SpentTime;
            }

            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 MonthlySpentTimeGroupByTask 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<MonthlySpentTimeGroupByTask> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("任务Id");
            dataTable.Columns.Add("任务名称");
            dataTable.Columns.Add("总用时(小时)");

            if (list.Count > 0)
            {
                // As in the project overload, month columns come from the first entry only, and an
                // empty list gives just the three header columns.
                foreach (var item in list[0].MonthList)
                {
                    var columnName = item.Year.ToString() + "年" + item.Month.ToString() + "月";
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
                #endregion
                #region 构造 table

                foreach (var item in list)
                {
                    var dataRow = dataTable.NewRow();
                    dataRow["任务Id"] = item.TaskId;
                    dataRow["任务名称"] = item.TaskName;
                    dataRow["总用时(小时)"] = item.SpentTime;

                    foreach (var month in item.MonthList)
                    {
                        string columnName = month.Year.ToString() + "年" + month.Month.ToString() + "月";
                        // Unlike the project version, a month missing from the first task's list
                        // is skipped, so its hours appear in no month column. The total column
                        // still shows item.SpentTime as given.
                        if (dataTable.Columns.Contains(columnName))
                        {
                            dataRow[columnName] = month.SpentTime;
                        }

                    }

                    dataTable.Rows.Add(dataRow);

                }
            }

            #endregion

            return dataTable;
        }


        /// <summary>
        /// 将 OrganizationSpentTimeGroupByTask 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<OrganizationSpentTimeGroupByTask> list)
        {
            #region 构造 table
            // Only the three fixed columns are built, giving one row per organization with its id,
            // name and total. An empty list gives headers only.
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("组织Id");
            dataTable.Columns.Add("组织名称");
            dataTable.Columns.Add("总用时(小时)");

            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["组织Id"] = item.OrganizationId;
                dataRow["组织名称"] = item.OrganizationName;
                dataRow["总用时(小时)"] = item.SpentTime;
                dataTable.Rows.Add(dataRow);
            }

            #endregion

            return dataTable;
        }


        /// <summary>
        /// 将 UserSpentTimeGroupByTask 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<UserSpentTimeGroupByTask> list)
        {
            #region 构造 table
            // Same shape as the organization version, with user id and name placed before the
            // organization fields.
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("用户Id");
            dataTable.Columns.Add("用户姓名");
            dataTable.Columns.Add("组织Id");
            dataTable.Columns.Add("组织名称");
            dataTable.Columns.Add("总用时(小时)");

            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["用户Id"] = item.UserId;
                dataRow["用户姓名"] = item.UserName;
                dataRow["组织Id"] = item.OrganizationId;
                dataRow["组织名称"] = item.OrganizationName;
                dataRow["总用时(小时)"] = item.SpentTime;
                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 ProjectSpentTime 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<ProjectSpentTime> list)
        {
            #region 构造 table
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("项目Id");
            dataTable.Columns.Add("项目名称");
            dataTable.Columns.Add("总用时(小时)");

            foreach (var item in list)
            {
                foreach (var task in item.TaskList)
                {
                    // Task columns join the task name, a literal suffix and the task id, so equal
                    // names with different ids stay apart.
                    var columnName = task.TaskName + "时间" + task.TaskId.ToString();
                    if (!dataTable.Columns.Contains(columnName))
                    {
                        dataTable.Columns.Add(columnName);
                    }
                }
            }
            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["项目Id"] = item.ProjectId;
                dataRow["项目名称"] = item.ProjectName;
                dataRow["总用时(小时)"] = item.SpentTime;

                foreach (var task in item.TaskList)
                {
                    string columnName = task.TaskName + "时间" + task.TaskId.ToString();
                    // Each project fills only the task columns it has; the others in its row stay
                    // DBNull.
                    dataRow[columnName] = task.SpentTime;
                }


                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

        /// <summary>
        /// 将 TaskSpentTime 转化为 DataTable
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable(this List<TaskSpentTime> list)
        {
            #region 构造 table
            // The simplest layout: three fixed columns and one row per task. An empty list gives
            // headers only.
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("任务Id");
            dataTable.Columns.Add("任务名称");
            dataTable.Columns.Add("总用时(小时)");
            #endregion
            #region 构造 table

            foreach (var item in list)
            {
                var dataRow = dataTable.NewRow();
                dataRow["任务Id"] = item.TaskId;
                dataRow["任务名称"] = item.TaskName;
                dataRow["总用时(小时)"] = item.SpentTime;

                dataTable.Rows.Add(dataRow);

            }
            #endregion

            return dataTable;
        }

    }
}
