// Stand-in for Microsoft.ApplicationServer.Caching.DataCacheFactory (AppFabric / Azure role caching client). The cache
// cluster is the memory of this process: every factory hands out the same named caches.
using System;
using System.Collections.Concurrent;

namespace Microsoft.ApplicationServer.Caching
{
    /// <summary>
    /// Gives access to the named caches of the cache cluster.
    /// </summary>
    public class DataCacheFactory
    {
        private const string DefaultCacheName = "default";

        private static readonly ConcurrentDictionary<string, DataCache> Caches = new ConcurrentDictionary<string, DataCache>(StringComparer.OrdinalIgnoreCase);

        public DataCacheFactory()
        {
        }

        /// <summary>
        /// The cache named "default".
        /// </summary>
        public DataCache GetDefaultCache()
        {
            return GetCache(DefaultCacheName);
        }

        /// <summary>
        /// The named cache; a name not seen before gets a new, empty cache.
        /// </summary>
        public DataCache GetCache(string cacheName)
        {
            if (string.IsNullOrEmpty(cacheName))
                throw new ArgumentNullException("cacheName");

            return Caches.GetOrAdd(cacheName, name => new DataCache(name));
        }
    }
}
