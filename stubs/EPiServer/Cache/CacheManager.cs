// Stand-in for the CMS object cache (EPiServer.CacheManager, EPiServer.Framework.Cache) over IMemoryCache;
// removing a master key evicts every entry inserted with it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EPiServer.Framework.Cache;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;

namespace EPiServer.Framework.Cache
{
    public class CacheEvictionPolicy
    {
        public CacheEvictionPolicy(IEnumerable<string> cacheKeys, IEnumerable<string> masterKeys)
        {
            CacheKeys = (cacheKeys ?? Enumerable.Empty<string>()).ToList();
            MasterKeys = (masterKeys ?? Enumerable.Empty<string>()).ToList();
        }
        public IList<string> CacheKeys { get; }
        public IList<string> MasterKeys { get; }
    }
}

namespace EPiServer
{
    public static class CacheManager
    {
        private static readonly ConcurrentDictionary<string, CancellationTokenSource> Dependencies = new ConcurrentDictionary<string, CancellationTokenSource>();

        private static IMemoryCache Cache => ServiceLocator.Current.GetInstance<IMemoryCache>();

        public static object Get(string key) => Cache.Get(key);

        public static void Insert(string key, object value, CacheEvictionPolicy evictionPolicy)
        {
            var options = new MemoryCacheEntryOptions();
            foreach (var dependency in (evictionPolicy?.CacheKeys ?? new List<string>()).Concat(evictionPolicy?.MasterKeys ?? new List<string>()))
                options.AddExpirationToken(new CancellationChangeToken(Dependencies.GetOrAdd(dependency, _ => new CancellationTokenSource()).Token));
            options.AddExpirationToken(new CancellationChangeToken(Dependencies.GetOrAdd(key, _ => new CancellationTokenSource()).Token));
            Cache.Set(key, value, options);
        }

        public static void Remove(string key)
        {
            Cache.Remove(key);
            if (Dependencies.TryRemove(key, out var source)) source.Cancel();
        }
    }
}
