/*
 * Logs users in by matching the account and upper-cased password against the User table, then
 * stores a UserContext in the memory cache under a new random GUID token. GetSession and
 * RemoveSession read and delete that same cache entry, so a token only works after Login has
 * created it.
 */
using AutoMapper;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using Melverix.WeeklyReport3.Models.Dto;
using Melverix.WeeklyReport3.ApiContract;
using Melverix.WeeklyReport3.Models;
using Melverix.WeeklyReport3.Infrastructure;

namespace Melverix.WeeklyReport3.Core
{
    public class UserContextManager
    {
        private readonly IMapper _mapper;
        private readonly IMemoryCache _cache;
        private readonly AppSettings _settings;
        private readonly Entities _entities;

        public UserContextManager(IMapper mapper,IOptions<AppSettings> settings,Entities entities, IMemoryCache cachingService)
        {
            _mapper = mapper;
            _settings = settings.Value;
            _entities = entities;
            _cache = cachingService;
        }

        internal NormalResult<UserContext> Login(UserLoginArgs args)
        {
            if (string.IsNullOrEmpty(args.Account) || string.IsNullOrEmpty(args.Password))
            {
                return new NormalResult<UserContext>("用户名或密码不正确");
            }
            // This changes the caller's args object, and the query only matches when the stored
            // password is also upper-case.
            args.Password = args.Password.ToUpper();
            User user = _entities.User.FirstOrDefault(p => p.Account == args.Account && p.Password == args.Password);
          
            if (user == null)
            {
                // This is the same message as for empty input, so callers cannot tell an unknown
                // account from a wrong password.
                return new NormalResult<UserContext>("用户名或密码不正确");
            }
            var userCtx = new UserContext
            {
                LoginTime = DateTime.Now,
                Token = Guid.NewGuid().ToString(),
            };
            userCtx.User = _mapper.Map<User, UserOutDto>(user);
            // With sliding expiration, each read of the token moves expiry 30 minutes forward: a
            // read at minute 25 keeps the session until minute 55.
            var cacheOptions = new MemoryCacheEntryOptions();
            //滑动过期
            cacheOptions.SetSlidingExpiration(TimeSpan.FromMinutes(30));
            //登陆认证
            _cache.Set(userCtx.Token, userCtx, cacheOptions);
            return new NormalResult<UserContext> { Data = userCtx };
        }
        internal void RemoveSession(string token)
        {
            if (string.IsNullOrEmpty(token))
                return;
            _cache.Remove(token);
        }
        internal UserContext GetSession(string token)
        {
            // Returns null when the token is unknown, expired or removed.
            return _cache.Get<UserContext>(token);
        }
    }
}
