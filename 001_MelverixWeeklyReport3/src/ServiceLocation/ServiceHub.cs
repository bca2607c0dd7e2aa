/*
 * Keeps one process-wide service provider and resolves a few services from it on demand, storing
 * each in a static field after the first successful lookup. SetServiceProvider has to run first;
 * until then the three Get methods return null. Values already stored are not refreshed if the
 * provider is replaced later.
 */
using Microsoft.Extensions.DependencyInjection;
using Melverix.WeeklyReport3.Infrastructure;
using System;
using AutoMapper;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Http;

namespace ServiceLocation
{
    /// <summary>
    /// 表示当前环境上下文
    /// </summary>
    internal static class ServiceHub
    {
        /// <summary>
        /// Read by every getter below; stays null until SetServiceProvider is called.
        /// </summary>
        static IServiceProvider serviceProvider;

        public static IServiceProvider GetServiceProvider()
        {
            return serviceProvider;
        }

        public static void SetServiceProvider(IServiceProvider value)
        {
            serviceProvider = value;
        }

        static GlobalCachingService _cache;

        public static GlobalCachingService GetCachingService()
        {
            if (GetServiceProvider() == null)
                return null;
            // GetService yields null for an unregistered type, so a miss is not stored and the
            // lookup is retried on the next call.
            if (_cache == null)
                _cache = GetServiceProvider().GetService<GlobalCachingService>();
            return _cache;
        }

        static LogService _logService;

        public static LogService GetLogService()
        {
            if (GetServiceProvider() == null)
                return null;
            if (_logService == null)
                _logService = GetServiceProvider().GetService<LogService>();
            return _logService;
        }

        static IMapper _mapper = null;

        public static IMapper GetMapper()
        {
            if (GetServiceProvider() == null)
                return null;
            if (_mapper == null)
                _mapper = GetServiceProvider().GetService<IMapper>();
            return _mapper;
        }

        static AppSettings _appSettings;

        public static AppSettings AppSettings
        {
            get
            {
                // The options value is taken once and then reused, so later option changes are not
                // picked up.
                if (_appSettings == null)
                {
                    var setting = GetServiceProvider().GetService<IOptions<AppSettings>>();
                    if (setting != null)
                        _appSettings = setting.Value;
                }
                return _appSettings;
            }
        }
    }
}
