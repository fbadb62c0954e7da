/*
 * Stores values in a distributed DataCache, with one region per value type named the same way as
 * in the in-process cache. The DataCache is built in the constructor. Reads and removals go
 * through SafeCallFunction, which rebuilds the connection after a DataCacheException, retries
 * once, and then returns null. Put and RemoveRegion call the current DataCache directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Cloud.Interfaces;
using Microsoft.ApplicationServer.Caching;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Weltador.Cloud.Production.Cache
{
    public class ServerCache : IServerCache
    {
        private DataCacheFactory cacheFactory;
        private DataCache cache;

        /// <summary>
        /// Wrapped calls read through this property, so a retry uses the DataCache that
        /// CreateDataCache has just set.
        /// </summary>
        private DataCache Cache
        {
            get
            {
                if (cache == null)
                {
                    CreateDataCache();
                }
                return cache;
            }
        }
        /// <summary>
        /// This is the cache client to connect to; null or empty selects the default cache.
        /// </summary>
        string name = null;
        private void CreateDataCache()
        {
            // Each call makes a new factory and replaces both fields, which is how
            // SafeCallFunction reconnects.
            cacheFactory =  new DataCacheFactory();
            if (string.IsNullOrEmpty(name))
            {
                cache = cacheFactory.GetDefaultCache();
                // Makes sure the "default" region exists in the default cache; CreateRegion
                // returns false instead of failing when the region is already there.
                cache.CreateRegion("default");
            }
            else
            {
                cache = cacheFactory.GetCache(name);
            }
        }
        public ServerCache()
        {
            CreateDataCache();
        }

        public ServerCache(string cacheClientName)
        {
            name = cacheClientName;
            CreateDataCache();
        }

        private object SafeCallFunction(Func<object> function)
        {
            try
            {
                return function();
            }
            catch (DataCacheException e)
            {
                // Only DataCacheException is handled. It is traced, the connection is rebuilt and
                // the call is retried once. A second DataCacheException is traced and null is
                // returned, while any other exception reaches the caller.
                try
                {
                    System.Diagnostics.Trace.TraceError("First level DataCacheException: " + e.Message);
                    CreateDataCache();
                    return function();
                }
                catch (DataCacheException ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.Message);
                }
            }

            return null;
        }
        private string GetRegion<T>()
        {
            return typeof(T).ToString().Replace(".", "");
        }

        private object Get(string key)
        {
            return SafeCallFunction(() => { return Cache.Get(key); });
        }
        private void Put(string key, object value)
        {
            cache.Put(key, value);
        }

        private void Put(string key, object value, string region)
        {
            // A region must exist before items can be put into it; creating one that already
            // exists leaves it as it is.
            cache.CreateRegion(region);
            cache.Put(key, value, region);
        }
        private void Put(string key, object value, TimeSpan timeSpan, string region)
        {
            cache.CreateRegion(region);
            // The timeSpan becomes the item's lifetime, while the untimed overload leaves the
            // lifetime to the cache's own default.
            cache.Put(key, value, timeSpan, region);
        }
        private bool RemoveRegion(string region)
        {
            return cache.RemoveRegion(region);
        }

        public T Get<T>(string key)
        {
            string region = GetRegion<T>();
            return (T)Get(key, region);
        }

        public object Get(string key, string region)
        {
            return SafeCallFunction(() => { return Cache.Get(key, region); });
        }

        public void Put<T>(string key, T value)
        {
            Put(key, value, GetRegion<T>());
        }

        public void Put<T>(string key, T value, TimeSpan timeSpan)
        {
            Put(key, value, timeSpan, GetRegion<T>());
        }

        public bool Remove(string key, string region)
        {
            // The boxed result is read as bool?, so a null from a failed call becomes false.
            return SafeCallFunction(() => { return Cache.Remove(key, region); }) as bool? ?? false;
        }

        public bool RemoveAll<T>()
        {
            return RemoveRegion(GetRegion<T>());
        }
        public IEnumerable<KeyValuePair<string, object>> GetObjectsInRegion(string region)
        {
            return (IEnumerable<KeyValuePair<string, object>>)SafeCallFunction(() => { return Cache.GetObjectsInRegion(region); });
        }
        public List<T> GetAll<T>()
        {
            // A failed lookup comes back as null from SafeCallFunction and is replaced by an empty
            // sequence, giving an empty list.
            var objects = GetObjectsInRegion(GetRegion<T>()) ?? Enumerable.Empty<KeyValuePair<string, object>>();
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
