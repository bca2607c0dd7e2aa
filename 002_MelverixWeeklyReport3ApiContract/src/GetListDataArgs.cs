/*
 * Carries paging, named filter parameters and an order expression into list queries, and carries
 * one page of rows back with totals. ResultPagingInfo copies the requested page and size, and
 * UpdateTotalCount then derives the page count from the total.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 分页信息，页码从1开始
    /// </summary>
    public class PagingInfo
    {
        public int CurrentPage { get; set; } = 1;
        public int PageSize { get; set; } = 20;
    }

    /// <summary>
    /// 列表查询参数
    /// </summary>
    public class GetListDataArgs
    {
        public PagingInfo PagingInfo { get; set; } = new PagingInfo();
        public ParametersContainer Parameters { get; set; } = new ParametersContainer();
        public string OrderBy { get; set; }
    }

    /// <summary>
    /// 列表结果的分页信息
    /// </summary>
    public class ResultPagingInfo : PagingInfo
    {
        public ResultPagingInfo(PagingInfo pagingInfo)
        {
            CurrentPage = pagingInfo.CurrentPage;
            PageSize = pagingInfo.PageSize;
        }

        public int TotalCount { get; set; }
        public int PageCount { get; set; }

        public void UpdateTotalCount(int totalCount)
        {
            TotalCount = totalCount;
            // Rounds up: 45 rows at PageSize 20 give 2.25, so 3 pages; PageSize 0 gives 0 instead
            // of dividing by zero.
            PageCount = PageSize > 0 ? (int)Math.Ceiling(totalCount / (double)PageSize) : 0;
        }
    }

    /// <summary>
    /// 列表结果
    /// </summary>
    public class GetListDataResult<T>
    {
        public ResultPagingInfo PagingInfo { get; set; }
        public List<T> Data { get; set; }
    }

    /// <summary>
    /// 表格形式的列表结果
    /// </summary>
    public class GetListDataResult
    {
        public ResultPagingInfo PagingInfo { get; set; }
        public DataTable Data { get; set; }
    }
}
