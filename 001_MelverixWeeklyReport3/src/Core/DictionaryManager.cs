/*
 * Keeps per-domain data dictionaries, each a keyed and named list of items with text, value and
 * order, in the database through the Entities context, and seeds a default project-status
 * dictionary for a new domain. Reads use AsNoTracking and return the rows wrapped in NormalResult,
 * with null Data when nothing matches. Adds and edits first check for duplicate keys, names or
 * item texts in the same scope and return a message instead of saving. Edits load the tracked row
 * and hand it with the incoming object to MelverixMapper.SetValuesSkipVirtual before saving. The
 * two paging methods filter, count, validate an optional dynamic sort string, then take one page.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Collections.Generic;
using Microsoft.Extensions.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Infrastructure;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Models.Dto;
using Melverix.WeeklyReport3.ApiContract;

namespace Melverix.WeeklyReport3.Core
{
    public class DictionaryManager
    {
        private readonly IMemoryCache _cachingService;
        private readonly AppSettings _appSettings;
        /// <summary>
        /// The one context that every method queries and saves through; each change is written by a
        /// SaveChanges call inside the same method.
        /// </summary>
        private readonly Entities _entities;
        /// <summary>
        /// 构造函数,依赖注入
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="entities"></param>
        /// <param name="cachingService"></param>
        public DictionaryManager(IOptions<AppSettings> settings, Entities entities, IMemoryCache cachingService)
        {
            // The options value is read once here, when the manager is constructed.
            _appSettings = settings.Value;
            _entities = entities;
            _cachingService = cachingService;
        }

        #region Dictionary
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal NormalResult<Dictionary> GetDictionaryById(Guid id)
        {
            // AsNoTracking returns a detached copy, so editing it and calling SaveChanges later
            // writes nothing; a missing id gives a success result with null Data.
            var data = _entities.Dictionary.AsNoTracking().FirstOrDefault(o => o.Id == id);
            return new NormalResult<Dictionary>()
            {
                Data = data,
            };
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal NormalResult<Dictionary> GetDictionaryWithItemsById(Guid id)
        {
            // Include loads the dictionary's items in the same query, so callers get the item list
            // without a second round trip.
            var data = _entities.Dictionary.Include(o => o.DictionaryItem).AsNoTracking().FirstOrDefault(o => o.Id == id);
            return new NormalResult<Dictionary>()
            {
                Data = data,
            };
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal NormalResult<Dictionary> GetDictionaryByKey(string key)
        {
            // Matches on Key alone with no DomainId filter, so when several domains hold the same
            // key the first row the database returns is used.
            var data = _entities.Dictionary.Include(o => o.DictionaryItem).AsNoTracking().FirstOrDefault(o => o.Key == key);
            return new NormalResult<Dictionary>()
            {
                Data = data,
            };
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="domainId"></param>
        /// <param name="keyList"></param>
        /// <returns></returns>
        internal NormalResult<List<Dictionary>> GetDictionariesByKeys(Guid domainId, List<string> keyList)
        {
            var dataQuery = _entities.Dictionary.Where(o => o.DomainId == domainId).Include(o => o.DictionaryItem).AsNoTracking();
            // A null or empty list skips the key filter and returns every dictionary in the
            // domain; a list such as ["a","b"] narrows the result to those keys.
            if (keyList != null && keyList.Count > 0)
            {
                dataQuery = dataQuery.Where(o => keyList.Contains(o.Key));
            }
            return new NormalResult<List<Dictionary>>()
            {
                Data = dataQuery.ToList()
            };
        }
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        internal NormalResult<Guid> AddDictionary(Dictionary dictionary)
        {
            // A caller-supplied Id is kept; only an empty one is replaced, so the Id returned
            // below always names the inserted row.
            if (dictionary.Id == Guid.Empty)
            {
                dictionary.Id = Guid.NewGuid();
            }
            // Key and Name must each be unique within a DomainId; the key check runs first, so
            // when both collide the caller sees the key message.
            if (_entities.Dictionary.Any(t => t.DomainId == dictionary.DomainId && t.Key == dictionary.Key))
            {
                return new NormalResult<Guid>("数据字典“KEY”重复，无法添加");
            }
            if (_entities.Dictionary.Any(t => t.DomainId == dictionary.DomainId && t.Name == dictionary.Name))
            {
                return new NormalResult<Guid>("数据字典名称重复，无法添加");
            }
            // Adding the entity also marks any items already in its DictionaryItem collection as
            // new, so SaveChanges inserts them with it.
            _entities.Dictionary.Add(dictionary);
            _entities.SaveChanges();
            return new NormalResult<Guid>
            {
                Data = dictionary.Id,
            };
        }
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        internal NormalResult UpdateDictionary(Dictionary dictionary)
        {
            // The t.Id != dictionary.Id term excludes the row being edited, so saving a dictionary
            // with its own unchanged key or name passes.
            if (_entities.Dictionary.Any(t => t.DomainId == dictionary.DomainId && t.Key == dictionary.Key && t.Id != dictionary.Id))
            {
                return new NormalResult("数据字典“KEY”重复，无法添加");
            }
            if (_entities.Dictionary.Any(t => t.DomainId == dictionary.DomainId && t.Name == dictionary.Name && t.Id != dictionary.Id))
            {
                return new NormalResult("数据字典名称重复，无法添加");
            }
            // Loaded without AsNoTracking so the context tracks it and the SaveChanges below
            // writes the values set on it.
            var editItem = _entities.Dictionary.FirstOrDefault(t => t.Id == dictionary.Id);
            if (editItem == null)
            {
                return new NormalResult("数据字典不存在");
            }
            MelverixMapper.SetValuesSkipVirtual(dictionary, editItem);
            _entities.SaveChanges();
            return new NormalResult();
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal NormalResult DeleteDictionary(Guid id)
        {
            // An unknown id is not an error: nothing is removed and a success result is still
            // returned.
            var dictionary = _entities.Dictionary.FirstOrDefault(o => o.Id == id);
            if (dictionary != null)
            {
                _entities.Dictionary.Remove(dictionary);
                _entities.SaveChanges();
            }
            return new NormalResult();
        }
        /// <summary>
        /// 获取表格数据实体列表
        /// </summary>
        /// <param name="getListDataArgs"></param>
        /// <returns></returns>
        internal NormalResult<GetListDataResult<Dictionary>> GetDictionaryPage(GetListDataArgs getListDataArgs)
        {
            var result = new GetListDataResult<Dictionary>();
            var dataQuery = _entities.Dictionary.AsNoTracking();

            // A request without domainId is refused, so a page never mixes dictionaries from
            // several domains.
            if (getListDataArgs.Parameters.IsNullOrEmpty("domainId"))
            {
                return new NormalResult<GetListDataResult<Dictionary>>("非法请求");
            }

            var domainId = getListDataArgs.Parameters.GetGuidValue("domainId");
            dataQuery = dataQuery.Where(o => o.DomainId == domainId);

            if (!getListDataArgs.Parameters.IsNullOrEmpty("keyword"))
            {
                var keyword = getListDataArgs.Parameters.GetValue<string>("keyword");
                // Contains on the name becomes a substring match in the database query, so "状态"
                // finds any name holding it.
                dataQuery = dataQuery.Where(o => o.Name.Contains(keyword));
            }

            result.PagingInfo = new ResultPagingInfo(getListDataArgs.PagingInfo);
            // The count is taken after filtering but before sorting and paging, so it is the total
            // of matching rows across all pages.
            int totalCount = dataQuery.Count();
            result.PagingInfo.UpdateTotalCount(totalCount);

            if (!string.IsNullOrEmpty(getListDataArgs.OrderBy))
            {
                // The sort string is checked before it reaches the System.Linq.Dynamic.Core
                // OrderBy parser; a string that fails the check ends the request with an error
                // result.
                if (!WeeklyReportManager.IsOrderByValid<Dictionary>(getListDataArgs.OrderBy))
                    return new NormalResult<GetListDataResult<Dictionary>>("排序参数不正确");
                dataQuery = dataQuery.OrderBy(getListDataArgs.OrderBy);
            }
            // With CurrentPage 3 and PageSize 20 this skips 40 rows and takes 20; without an
            // OrderBy the row order is whatever the database returns.
            result.Data = dataQuery.Skip((result.PagingInfo.CurrentPage - 1) * result.PagingInfo.PageSize).Take(result.PagingInfo.PageSize).ToList();

            return new NormalResult<GetListDataResult<Dictionary>>()
            {
                Data = result
            };
        }
        #endregion Dictionary


        #region DictionaryItem
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal NormalResult<DictionaryItem> GetDictionaryItem(Guid id)
        {
            // Detached lookup as for dictionaries; a missing id gives null Data.
            var data = _entities.DictionaryItem.AsNoTracking().FirstOrDefault(o => o.Id == id);
            return new NormalResult<DictionaryItem>()
            {
                Data = data,
            };
        }
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="dictionaryItem"></param>
        /// <returns></returns>
        internal NormalResult<Guid> AddDictionaryItem(DictionaryItem dictionaryItem)
        {
            if (dictionaryItem.Id == Guid.Empty)
            {
                dictionaryItem.Id = Guid.NewGuid();
            }
            // Item text must be unique only within its own dictionary; the same text may appear in
            // other dictionaries.
            if (_entities.DictionaryItem.Any(t => t.DictionaryId == dictionaryItem.DictionaryId && t.Text == dictionaryItem.Text))
            {
                return new NormalResult<Guid>("数据字典项“显示值”重复，无法添加");
            }
            _entities.DictionaryItem.Add(dictionaryItem);
            _entities.SaveChanges();
            return new NormalResult<Guid>
            {
                Data = dictionaryItem.Id,
            };
        }
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="dictionaryItem"></param>
        /// <returns></returns>
        internal NormalResult UpdateDictionaryItem(DictionaryItem dictionaryItem)
        {
            // Excludes the item itself by Id so an edit that keeps its text does not collide with
            // its own row.
            if (_entities.DictionaryItem.Any(t => t.DictionaryId == dictionaryItem.DictionaryId && t.Text == dictionaryItem.Text && t.Id != dictionaryItem.Id))
            {
                return new NormalResult("数据字典项“显示值”重复，无法编辑");
            }
            // Tracked load, so the mapped values below are persisted by SaveChanges.
            var editItem = _entities.DictionaryItem.FirstOrDefault(t => t.Id == dictionaryItem.Id);
            if (editItem == null)
            {
                return new NormalResult("数据字典项不存在");
            }
            MelverixMapper.SetValuesSkipVirtual(dictionaryItem, editItem);
            _entities.SaveChanges();
            return new NormalResult();
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal NormalResult DeleteDictionaryItem(Guid id)
        {
            // Deletion is refused while any project's StatusId or any weekly report project
            // entry's ProjectStatusId holds this id; these checks look only at the id, whichever
            // dictionary the item belongs to.
            if (_entities.Project.Any(o => o.StatusId != null && o.StatusId == id))
            {
                return new NormalResult("有项目已引用该字典");
            }
            if (_entities.WeeklyReportItem_Project.Any(o => o.ProjectStatusId != null && o.ProjectStatusId == id))
            {
                return new NormalResult("有周报已引用该字典");
            }
            // As with dictionaries, an id with no row still returns success.
            var dictionaryItem = _entities.DictionaryItem.FirstOrDefault(o => o.Id == id);
            if (dictionaryItem != null)
            {
                _entities.DictionaryItem.Remove(dictionaryItem);
                _entities.SaveChanges();
            }
            return new NormalResult();
        }
        /// <summary>
        /// 获取表格数据实体列表
        /// </summary>
        /// <param name="getListDataArgs"></param>
        /// <returns></returns>
        internal NormalResult<GetListDataResult<DictionaryItem>> GetDictionaryItemPage(GetListDataArgs getListDataArgs)
        {
            var result = new GetListDataResult<DictionaryItem>();
            var dataQuery = _entities.DictionaryItem.AsNoTracking();

            // Only dictionaryId is required here; domainId is read below without a presence check,
            // so the filter uses whatever GetGuidValue returns for it.
            if (getListDataArgs.Parameters.IsNullOrEmpty("dictionaryId"))
            {
                return new NormalResult<GetListDataResult<DictionaryItem>>("非法请求");
            }

            var domainId = getListDataArgs.Parameters.GetGuidValue("domainId");
            dataQuery = dataQuery.Where(o => o.DomainId == domainId);

            var dictionaryId = getListDataArgs.Parameters.GetGuidValue("dictionaryId");
            // Both the domain filter and the dictionary filter apply, so an item is listed only
            // when both ids match.
            dataQuery = dataQuery.Where(o => o.DictionaryId == dictionaryId);

            if (!getListDataArgs.Parameters.IsNullOrEmpty("keyword"))
            {
                var keyword = getListDataArgs.Parameters.GetValue<string>("keyword");
                dataQuery = dataQuery.Where(o => o.Text.Contains(keyword));
            }

            // Paging follows the same count, validate-sort, skip and take steps as
            // GetDictionaryPage.
            result.PagingInfo = new ResultPagingInfo(getListDataArgs.PagingInfo);
            int totalCount = dataQuery.Count();
            result.PagingInfo.UpdateTotalCount(totalCount);

            if (!string.IsNullOrEmpty(getListDataArgs.OrderBy))
            {
                if (!WeeklyReportManager.IsOrderByValid<DictionaryItem>(getListDataArgs.OrderBy))
                    return new NormalResult<GetListDataResult<DictionaryItem>>("排序参数不正确");
                dataQuery = dataQuery.OrderBy(getListDataArgs.OrderBy);
            }
            result.Data = dataQuery.Skip((result.PagingInfo.CurrentPage - 1) * result.PagingInfo.PageSize).Take(result.PagingInfo.PageSize).ToList();

            return new NormalResult<GetListDataResult<DictionaryItem>>()
            {
                Data = result
            };
        }
        #endregion DictionaryItem
        /// <summary>
        /// 新片域初始化数据
        /// </summary>
        internal NormalResult CreateDefaultDictionary(Guid domainId)
        {
            // The seed runs only when the domain has no "project_status" dictionary, so calling
            // this again for the same domain adds nothing.
            if (!_entities.Dictionary.Any(o => o.DomainId == domainId && o.Key == "project_status"))
            {
                var dictionary = new Dictionary();
                dictionary.DomainId = domainId;
                dictionary.Key = "project_status";
                dictionary.Name = "项目状态";
                dictionary.DictionaryItem = new List<DictionaryItem>();
                // The seven items carry Value and NumericalOrder from 1 to 7 in the same order, so
                // sorting by either gives the same sequence.
                dictionary.DictionaryItem.Add(new DictionaryItem { DomainId = domainId, DictionaryId = dictionary.Id, Value = 1, NumericalOrder = 1, Text = "计划中" });
                dictionary.DictionaryItem.Add(new DictionaryItem { DomainId = domainId, DictionaryId = dictionary.Id, Value = 2, NumericalOrder = 2, Text = "开发中" });
                dictionary.DictionaryItem.Add(new DictionaryItem { DomainId = domainId, DictionaryId = dictionary.Id, Value = 3, NumericalOrder = 3, Text = "实施中" });
                dictionary.DictionaryItem.Add(new DictionaryItem { DomainId = domainId, DictionaryId = dictionary.Id, Value = 4, NumericalOrder = 4, Text = "维护中" });
                dictionary.DictionaryItem.Add(new DictionaryItem { DomainId = domainId, DictionaryId = dictionary.Id, Value = 5, NumericalOrder = 5, Text = "暂停" });
                dictionary.DictionaryItem.Add(new DictionaryItem { DomainId = domainId, DictionaryId = dictionary.Id, Value = 6, NumericalOrder = 6, Text = "已关闭" });
                dictionary.DictionaryItem.Add(new DictionaryItem { DomainId = domainId, DictionaryId = dictionary.Id, Value = 7, NumericalOrder = 7, Text = "已交付" });
                // Adding the dictionary with its filled item collection inserts the dictionary and
                // all seven items in one SaveChanges.
                _entities.Dictionary.Add(dictionary);
            }
            // Runs on both paths; when the dictionary already existed, this method has queued
            // nothing for it to write.
            _entities.SaveChanges();
            return new NormalResult();
        }
    }
}
