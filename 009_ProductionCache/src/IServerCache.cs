using System;
using System.Collections.Generic;

namespace Weltador.Cloud.Interfaces
{
    /// <summary>
    /// A cache of the server: objects are kept by key in regions; the typed members use the region named after the type
    /// (its full name without dots).
    /// </summary>
    public interface IServerCache
    {
        /// <summary>
        /// The object stored under the key in the region, or null.
        /// </summary>
        object Get(string key, string region);

        /// <summary>
        /// The object of type T stored under the key, or null.
        /// </summary>
        T Get<T>(string key);

        /// <summary>
        /// All objects of type T.
        /// </summary>
        List<T> GetAll<T>();

        /// <summary>
        /// The objects of type T that satisfy the predicate.
        /// </summary>
        IEnumerable<T> GetAll<T>(Func<T, bool> predicate);

        /// <summary>
        /// The keys and objects of the region.
        /// </summary>
        IEnumerable<KeyValuePair<string, object>> GetObjectsInRegion(string region);

        /// <summary>
        /// Stores the object under the key with the cache's default expiration.
        /// </summary>
        void Put<T>(string key, T value);

        /// <summary>
        /// Stores the object under the key, expiring after the time span.
        /// </summary>
        void Put<T>(string key, T value, TimeSpan timeSpan);

        /// <summary>
        /// Removes the object stored under the key in the region; false when there was none.
        /// </summary>
        bool Remove(string key, string region);

        /// <summary>
        /// Removes the object of type T stored under the key; false when there was none.
        /// </summary>
        bool Remove<T>(string key);

        /// <summary>
        /// Removes all objects of type T.
        /// </summary>
        bool RemoveAll<T>();

        /// <summary>
        /// Removes the region with all its objects.
        /// </summary>
        bool RemoveAll(string region);
    }
}
