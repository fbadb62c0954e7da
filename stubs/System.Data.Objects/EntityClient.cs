// Stand-in for Entity Framework 4's System.Data.EntityClient: the connection names the store file.
// Connection-string forms: "name=cloudadminEntities" (a <connectionStrings> entry of the configuration file), or
// "data source=/path/cloudadmin.json", or EF's own "metadata=...;provider=...;provider connection string=&quot;data source=/path/cloudadmin.json&quot;".
// A relative path is taken from the application's base directory; |DataDirectory| is replaced as ADO.NET does.
using System.Configuration;
using System.Data.Common;
using System.IO;

namespace System.Data.EntityClient
{
    /// <summary>
    /// A connection to the store file.
    /// </summary>
    public sealed class EntityConnection : IDisposable
    {
        public EntityConnection(string connectionString)
        {
            ConnectionString = connectionString;
            StoreFile = ResolveStoreFile(connectionString);
        }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// The full path of the store file.
        /// </summary>
        public string StoreFile { get; private set; }

        /// <summary>
        /// Does nothing, unlike Entity Framework's EntityConnection, whose Dispose closes its
        /// underlying store connection.
        /// </summary>
        public void Dispose()
        {
        }

        private static string ResolveStoreFile(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                throw new ArgumentException("The connection string is empty.", "connectionString");
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object name;
            // A "name" keyword is resolved only when it is the sole keyword; next to other
            // keywords it is ignored and a data source is then required, whereas Entity Framework
            // rejects a named connection string that also carries other keywords.
            if (builder.Count == 1 && builder.TryGetValue("name", out name))
            {
                var settings = ConfigurationManager.ConnectionStrings[(string)name];
                if (settings == null)
                    throw new ArgumentException(string.Format("The specified named connection '{0}' is either not found in the configuration, not intended to be used with the EntityClient provider, or not valid.", name));
                builder = new DbConnectionStringBuilder { ConnectionString = settings.ConnectionString };
            }
            object inner;
            if (builder.TryGetValue("provider connection string", out inner))
                builder = new DbConnectionStringBuilder { ConnectionString = (string)inner };
            object dataSource;
            if (!builder.TryGetValue("data source", out dataSource) && !builder.TryGetValue("datasource", out dataSource))
                throw new ArgumentException("The connection string names no data source (the store file).");
            string path = (string)dataSource;
            if (path.Contains("|DataDirectory|"))
                path = path.Replace("|DataDirectory|", (AppDomain.CurrentDomain.GetData("DataDirectory") as string) ?? AppDomain.CurrentDomain.BaseDirectory);
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        }
    }

    /// <summary>
    /// Builds an EntityClient connection string.
    /// </summary>
    public sealed class EntityConnectionStringBuilder : DbConnectionStringBuilder
    {
        public EntityConnectionStringBuilder()
        {
        }

        public EntityConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string Name
        {
            get { return Get("name"); }
            set { this["name"] = value; }
        }

        public string Provider
        {
            get { return Get("provider"); }
            set { this["provider"] = value; }
        }

        public string ProviderConnectionString
        {
            get { return Get("provider connection string"); }
            set { this["provider connection string"] = value; }
        }

        public string Metadata
        {
            get { return Get("metadata"); }
            set { this["metadata"] = value; }
        }

        private string Get(string keyword)
        {
            object value;
            return TryGetValue(keyword, out value) ? (string)value : "";
        }
    }
}
