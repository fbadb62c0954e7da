// Stand-in for Microsoft.ApplicationServer.Caching.DataCacheException (AppFabric / Azure role caching client): the
// failure of a cache operation, such as using a region that does not exist.
using System;

namespace Microsoft.ApplicationServer.Caching
{
    [Serializable]
    public class DataCacheException : Exception
    {
        public DataCacheException(string message)
            : base(message)
        {
        }
    }
}
