// Stand-in for Microsoft.ApplicationServer.Caching.DataCache (AppFabric / Azure role caching client): one named cache
// held in memory, with regions, the cluster's default time-to-live of 10 minutes and per-item timeouts. As in the real
// client, a region must be created before it is used, and using a missing region raises a DataCacheException.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.ApplicationServer.Caching
{
    /// <summary>
    /// A named cache of the cache cluster.
    /// </summary>
    public class DataCache
    {
        private static readonly TimeSpan DefaultTimeToLive = TimeSpan.FromMinutes(10);

        // Objects put without a region live in this one, which callers cannot name.
        private const string NoRegion = "";

        private class Entry
        {
            public object Value;
            public DateTime ExpiresUtc;
        }

        private readonly object mLock = new object();
        private readonly Dictionary<string, Dictionary<string, Entry>> mRegions = new Dictionary<string, Dictionary<string, Entry>>();

        internal DataCache(string name)
        {
            Name = name;
            mRegions.Add(NoRegion, new Dictionary<string, Entry>());
        }

        internal string Name { get; private set; }

        /// <summary>
        /// Creates the region; false when it exists already.
        /// </summary>
        public bool CreateRegion(string region)
        {
            CheckRegionName(region);
            lock (mLock)
            {
                if (mRegions.ContainsKey(region))
                    return false;
                mRegions.Add(region, new Dictionary<string, Entry>());
                return true;
            }
        }

        /// <summary>
        /// Removes the region and all its objects; false when there is no such region.
        /// </summary>
        public bool RemoveRegion(string region)
        {
            CheckRegionName(region);
            lock (mLock)
            {
                return mRegions.Remove(region);
            }
        }

        public object Get(string key)
        {
            return Get(key, NoRegion);
        }

        public object Get(string key, string region)
        {
            CheckKey(key);
            lock (mLock)
            {
                var objects = GetRegion(region);
                Entry entry;
                if (!objects.TryGetValue(key, out entry))
                    return null;
                if (entry.ExpiresUtc <= DateTime.UtcNow)
                {
                    objects.Remove(key);
                    return null;
                }
                return entry.Value;
            }
        }

        public void Put(string key, object value)
        {
            Put(key, value, DefaultTimeToLive, NoRegion);
        }

        public void Put(string key, object value, string region)
        {
            Put(key, value, DefaultTimeToLive, region);
        }

        public void Put(string key, object value, TimeSpan timeout, string region)
        {
            CheckKey(key);
            if (value == null)
                throw new ArgumentNullException("value");
            if (timeout <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException("timeout");

            DateTime now = DateTime.UtcNow;
            DateTime expires = timeout >= DateTime.MaxValue - now ? DateTime.MaxValue : now + timeout;
            lock (mLock)
            {
                GetRegion(region)[key] = new Entry { Value = value, ExpiresUtc = expires };
            }
        }

        /// <summary>
        /// Removes the object; false when the region does not hold it.
        /// </summary>
        public bool Remove(string key, string region)
        {
            CheckKey(key);
            lock (mLock)
            {
                return GetRegion(region).Remove(key);
            }
        }

        /// <summary>
        /// The objects of the region that have not expired, as key and value.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetObjectsInRegion(string region)
        {
            CheckRegionName(region);
            lock (mLock)
            {
                DateTime now = DateTime.UtcNow;
                return GetRegion(region)
                    .Where(x => x.Value.ExpiresUtc > now)
                    .Select(x => new KeyValuePair<string, object>(x.Key, x.Value.Value))
                    .ToList();
            }
        }

        private Dictionary<string, Entry> GetRegion(string region)
        {
            if (region == null)
                throw new ArgumentNullException("region");

            Dictionary<string, Entry> objects;
            if (!mRegions.TryGetValue(region, out objects))
                throw new DataCacheException(string.Format("Region '{0}' does not exist in cache '{1}'.", region, Name));
            return objects;
        }

        private static void CheckRegionName(string region)
        {
            if (string.IsNullOrEmpty(region))
                throw new ArgumentNullException("region");
        }

        private static void CheckKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
        }
    }
}
