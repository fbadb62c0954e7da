/*
 * Lets a caller holding the configured cache secret inspect and clear entries in the server
 * caches. Get and Put both validate Secret against the CacheSecret app setting before doing
 * anything else. A ClientCacheName of "Absolute" selects the absolute cache, and any other value
 * uses the default cache. Get returns one entry by region and key, or every entry in a region.
 * Values are turned into JSON text or, if that fails, into a reflection-built string. Put removes
 * entries only when Command is "DELETE" and a region is given.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.Interfaces;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;
using Weltador.Cloud.Production.Cache;
using Weltador.Cloud.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Weltador.Cloud.BaseResources
{
    public class CacheItem : Resource
    {
        [Field("REGION")]
        public string Region { get; set; }

        [Field("KEY")]
        public string Key { get; set; }

        [Field("VALUE")]
        public Object Value { get; set; }

        [Field("SECRET")]
        public string Secret { get; set; }

        [Field("CLIENT_CACHE_NAME")]
        public string ClientCacheName { get; set; }

        [Field("COMMAND")]
        public string Command { get; set; }


        public override ResourceList Get(int pageSize, int page)
        {
            ResourceList result = new ResourceList();

            ValidateSecret();

            // The comparison is exact, so "absolute" or null selects the default cache.
            IServerCache cache = "Absolute".Equals(ClientCacheName) ? CacheManager.AbsoluteCache : CacheManager.DefaultCache;

            // Without a region nothing is read and an empty list is returned.
            if (String.IsNullOrEmpty(this.Region))
            {
                return new ResourceList();
            }

            if (!String.IsNullOrEmpty(Key))
            {
                // A key that is not cached yields an item whose Value is null, because Serialize
                // returns null for null.
                CacheItem ci = new CacheItem() { Key = this.Key, Region = this.Region, Value = Serialize(cache.Get(Key, Region)) };
                return new ResourceList() { ci };

            }
            else
            {
                foreach (var x in cache.GetObjectsInRegion(this.Region))
                {
                    // Here Region is set to the runtime type name of each value rather than to the
                    // region name.
                    CacheItem ci = new CacheItem() { Key = x.Key, Region = x.Value.GetType().ToString(), Value = Serialize(x.Value) };
                    result.Add(ci);
                }
            }
            return result;
        }

        public override ResourceList Put()
        {
            ValidateSecret();
            IServerCache cache = "Absolute".Equals(ClientCacheName) ? CacheManager.AbsoluteCache : CacheManager.DefaultCache;
            // Any other command, or a missing region, leaves the cache untouched, but this
            // resource is still returned.
            if ("DELETE".Equals(this.Command) && !String.IsNullOrEmpty(Region))
            {
                if (!String.IsNullOrEmpty(Key))
                {
                    cache.Remove(Key, Region);
                }
                else
                {
                    // With no key, every entry in the region is removed.
                    cache.RemoveAll(Region);
                }
            }
            // Cleared so the secret is not echoed back in the returned resource.
            this.Secret = null;

            return new ResourceList() { this };
        }

        private string Serialize(Object value)
        {
            string result = null;

            if (value == null)
            { return null; }
            // If JSON serialization throws, the message is traced and the reflection fallback
            // below is used instead.
            try
            {
                result = JsonConvert.SerializeObject(value);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Serialization: " + e.Message);
            }

            result = result == null ? CacheItem.ReflectionToString(value) : result;
            return result;
        }

        static string ReflectionToString(object o)
        {
            PropertyInfo[] properties = o.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            StringBuilder sb = new StringBuilder();
                
            sb.Append('{');
            foreach (PropertyInfo pi in properties)
            {
                // Each public property becomes a quoted pair followed by a comma. For example,
                // properties A=1 and B=x give {"A":"1","B":"x", and the final comma is then
                // overwritten by the closing brace.
                sb.Append(String.Format("\"{0}\":\"{1}\",", pi.Name, pi.GetValue(o, null)));
            }
            sb[sb.Length-1] = '}';

            return sb.ToString();

        }

        private void ValidateSecret()
        {
            string cacheSecret = ConfigurationManager.AppSettings["CacheSecret"];
            // A missing or empty setting rejects every request, whatever Secret holds.
            if (cacheSecret != null && cacheSecret.Length > 0 && this.Secret == cacheSecret)
            {
                return;
            }

            throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.Authentication, "Invalid Cache Secret");

        }
    }
}
