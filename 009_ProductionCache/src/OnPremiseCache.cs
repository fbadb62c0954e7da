/*
 * Keeps values in process memory, one MemoryCache per region, with the region derived from the
 * value's type name so each type has its own key space. Typed calls turn T into a region name and
 * hand it to the region-based members. A region is created on its first Put and dropped whole by
 * RemoveAll. The mode fixed in the constructor decides how every entry expires, while a per-call
 * lifetime only changes the length.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

using Weltador.Cloud.Interfaces;

namespace Weltador.Cloud.Production.Cache
{
    public class OnPremiseCache :IServerCache
    {
        /// <summary>
        /// This is the upper bound on any expiry, because MemoryCache rejects sliding expirations
        /// longer than one year; a 400-day request is cut to 365 days.
        /// </summary>
        private static readonly TimeSpan MaxTimeOut = TimeSpan.FromDays(365);
        
        private const string MemoryCacheConfigurationName = "Weltador.Cloud.Production.Cache.OnPremiseCache";

        public enum Mode
        {
            Absolute,
            Sliding,
            None
        }
        private TimeSpan mDefaultExpiration;
        private Mode mMode;

        /// <summary>
        /// Maps each region name to its own MemoryCache; being concurrent, parallel Puts into a new
        /// region end up sharing one stored instance.
        /// </summary>
        private ConcurrentDictionary<string, MemoryCache> mCache  = new ConcurrentDictionary<string, MemoryCache>();

        public OnPremiseCache(Mode mode, TimeSpan defaultExpiration)
        {
            mDefaultExpiration = defaultExpiration;
            mMode = mode;
        }

        private MemoryCache CreateCache(string region)
        {
            var memoryCache = new MemoryCache(MemoryCacheConfigurationName);
            return memoryCache;
        }

        private string GetRegion<T>()
        {
            // For example, System.String gives "SystemString" and List<int> gives
            // "SystemCollectionsGenericList`1[SystemInt32]".
            return typeof(T).ToString().Replace(".", "");
        }

        private void Put<T>(string key, string region, T value, TimeSpan? timeSpan)
        {
            // The first Put into a region creates its MemoryCache; later calls reuse it until
            // RemoveRegion drops it.
            MemoryCache cache = mCache.GetOrAdd(region, CreateCache);

            TimeSpan expiration = timeSpan ?? mDefaultExpiration;
            if (expiration > MaxTimeOut) expiration = MaxTimeOut;

            CacheItem item = new CacheItem(key, value);
            CacheItemPolicy policy = new CacheItemPolicy();
            
            switch (mMode)
            {
                case Mode.Absolute:
                    // Absolute mode fixes the deadline at write time, so a 30-minute entry written
                    // at 10:00 expires at 10:30 however often it is read.
                    policy.AbsoluteExpiration = DateTimeOffset.UtcNow.Add(expiration);
                    break;
                case Mode.Sliding:
                    policy.SlidingExpiration = expiration;
                    break;
                // Mode.None keeps the default policy, so the entry has no time limit and stays
                // until it is removed or evicted.
                default:
                    break;
            }
            cache.Set(item, policy);
        }

        private bool RemoveRegion(string region)
        {
            MemoryCache cache;
            if (mCache.TryRemove(region, out cache))
            {
                // The dropped region's MemoryCache is disposed, and a later Put builds a fresh,
                // empty one.
                cache.Dispose();
                return true;
            }
            return false; // Fail
        }

        public object Get(string key, string region)
        {
            MemoryCache cache;
            if (mCache.TryGetValue(region, out cache))
            {
                return cache.Get(key);
            }
            else
            {
                return null;
            }
        }
        public T Get<T>(string key)
        {
            string region = GetRegion<T>();
            // A missing or expired key yields null, which casts to null for reference types but
            // throws for a non-nullable value type.
            return (T)Get(key, region);
        }

        public List<T> GetAll<T>()
        {
            var objects = GetObjectsInRegion(GetRegion<T>());
            List<T> result = new List<T>(objects.Count());
            foreach (var item in objects)
            {
                result.Add((T)item.Value);
            }
            return result;
        }

        public IEnumerable<T> GetAll<T>(Func<T, bool> predicate)
        {
            var values = GetAll<T>();
            return values.Where(predicate);
        }

        public IEnumerable<KeyValuePair<string, object>> GetObjectsInRegion(string region)
        {
            MemoryCache cache;
            if (mCache.TryGetValue(region, out cache))
            {
                List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
                // Entries are copied into a list, so callers get a snapshot instead of a live
                // enumeration of the cache.
                foreach (var item in cache)
                {
                    values.Add(item);
                }
                return values;
            }
            return Enumerable.Empty<KeyValuePair<string, object>>();
        }

        public void Put<T>(string key, T value)
        {
            Put(key, GetRegion<T>(), value, null);
        }

        public void Put<T>(string key, T value, TimeSpan timeSpan)
        {
            Put(key, GetRegion<T>(), value, timeSpan);
        }

        public bool Remove(string key, string region)
        {
            MemoryCache cache;
            if (mCache.TryGetValue(region, out cache))
            {
                // MemoryCache.Remove returns the removed value, so a non-null result means an
                // entry was present.
                return cache.Remove(key) != null;
            }
            else
            {
                return false;
            }
        }

        public bool RemoveAll<T>()
        {
            return RemoveAll(GetRegion<T>());
        }

        public bool RemoveAll(string region)
        {
            return RemoveRegion(region);
        }

        public bool Remove<T>(string key)
        {
            return Remove(key, GetRegion<T>());
        }
    }
}
