/*
 * Chooses and lazily builds the two shared caches. When the Azure role environment is present and
 * no local override is set, both are distributed caches; otherwise both are in-process caches
 * whose expiry length comes from app settings. The static constructor reads the override before
 * either property is used, and each property keeps the first instance it builds.
 */
using System;
using System.Configuration;

using Weltador.Cloud.Interfaces;

using Microsoft.WindowsAzure.ServiceRuntime;

namespace Weltador.Cloud.Production.Cache
{
   public static class CacheManager
   {
        static bool useLocalCache = false;

        static CacheManager()
        {
            // bool.TryParse accepts "true" or "false" in any letter case; a missing or unreadable
            // value leaves useLocalCache false.
            string setting = ConfigurationManager.AppSettings["UseLocalCache"];
            bool.TryParse(setting, out useLocalCache);
        }

        private static bool IsAzure
        {
            // Setting UseLocalCache to true forces the on-premise caches even when running inside
            // a role.
            get { return !useLocalCache && RoleEnvironment.IsAvailable; }
        }
        private static IServerCache defaultCache = null;
        public static IServerCache DefaultCache
        {
            get
            {
                if (defaultCache == null)
                {
                    if (IsAzure) defaultCache = new ServerCache();
                    else
                    {
                        string setting = ConfigurationManager.AppSettings["DefaultCacheTimeout"] ?? "00:30:00";
                        TimeSpan timeout;
                        // An unparseable setting such as "abc" falls back to 30 minutes;
                        // "00:10:00" gives a 10-minute sliding window that restarts on each read.
                        if (!TimeSpan.TryParse(setting, out timeout)) timeout = TimeSpan.FromMinutes(30);
                        defaultCache = new OnPremiseCache(OnPremiseCache.Mode.Sliding, timeout);
                    }
                }
                return defaultCache;
            }
        }
        private static IServerCache absoluteCache = null;
        public static IServerCache AbsoluteCache
        {
            get
            {
                if (absoluteCache == null)
                {
                    // Connects to the cache client named "Absolute" instead of the default cache.
                    if(IsAzure) absoluteCache = new ServerCache("Absolute");
                    else
                    {
                        string setting = ConfigurationManager.AppSettings["AbsoluteCacheTimeout"] ?? "00:30:00";
                        TimeSpan timeout;
                        if (!TimeSpan.TryParse(setting, out timeout)) timeout = TimeSpan.FromMinutes(30);
                        absoluteCache = new OnPremiseCache(OnPremiseCache.Mode.Absolute, timeout);
                    }
                }
                return absoluteCache;
            }
        }
   }
}
