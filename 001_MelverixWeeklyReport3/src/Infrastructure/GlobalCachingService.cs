/*
 * Stores values in an injected IMemoryCache under a string key.
 */
using System;
using Microsoft.Extensions.Caching.Memory;

namespace Melverix.WeeklyReport3.Infrastructure
{
    /// <summary>
    /// 全局缓存服务
    /// </summary>
    public class GlobalCachingService
    {
        private readonly IMemoryCache _cache;

        public GlobalCachingService(IMemoryCache cache)
        {
            _cache = cache;
        }

        public void Set(string key, object value, TimeSpan expiration)
        {
            // The TimeSpan overload expires the entry that long after this call, however often it
            // is read.
            _cache.Set(key, value, expiration);
        }
    }
}
