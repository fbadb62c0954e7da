using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Base;
using System.Reflection;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Production;
using System.Threading;
using System;
using System.Configuration;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Get mobile configuration for an app.
    /// </summary>
    /// <remarks>
    /// <para>FndMobileApp level 3.0</para>
    /// <para>Method: Get</para>
    /// <para>Example usage on URL:</para>
    /// <code>localhost:49224/resource/BaseResources/AppConfiguration</code>
    /// </remarks>  
    /// <internal>
    /// Api_URL 'localhost:49224/resource/BaseResources/AppConfiguration'
    /// Api_URL 'https://{hostname}/{instance}/resource/BaseResources/AppConfiguration'
    /// Remote_URL 'remote_system/BaseResources/AppConfiguration'
    /// </internal>
    class AppConfiguration : Resource
    {
        /// <summary>
        ///    Application name
        /// </summary>
        [FieldAttribute("APP_NAME")]
        public string AppName { get; set; }
        /// <summary>
        ///    Application version
        /// </summary>
        [FieldAttribute("APP_VERSION")]
        public string AppVersion { get; set; }
        /// <summary>
        ///    System ID
        /// </summary>
        [FieldAttribute("SYSTEM_ID")]
        public string SystemID { get; set; }
        /// <summary>
        ///    Default config from app instance
        /// </summary>
        [FieldAttribute("DEFAULT_CONFIGURATION")]
        public string DefaultConfiguration { get; set; }
        /// <summary>
        ///    Managed/overriden config
        /// </summary>
        [FieldAttribute("CONFIGURATION")]
        public string Configuration { get; set; }
        /// <summary>
        ///    Default config from app class
        /// </summary>
        [FieldAttribute("INSTANTIATED_CONFIGURATION")]
        public string InstantiatedConfiguration { get; set; }
        /// <summary>
        ///    Last update of managed config
        /// </summary>
        [FieldAttribute("UPDATED")]
        public string Updated { get; set; }
        /// <summary>
        ///    ADMIN_ENABLED from FND_PS_APP_MO_CONFIG_TAB
        /// </summary>
        [FieldAttribute("ADMIN_ENABLED")]
        public bool AdminEnabled { get; set; }
        /// <summary>
        ///    ENABLED
        /// </summary>
        [FieldAttribute("ENABLED")]
        public bool Enabled { get; set; }
        /// <summary>
        ///    Timestamp of the last configuration cache update
        /// </summary>
        [FieldAttribute("APP_CACHE_UPDATED")]
        public string AppCacheUpdated { get; set; }
        /// <summary>
        ///    Name of the resource class that may have a configuration (for instantiation)
        /// </summary>
        [FieldAttribute("RESOURCE_NAME")]
        public string ResourceName { get; set; }
        /// <summary>
        ///    Security secret
        /// </summary>
        [FieldAttribute("SECRET")]
        public string Secret { get; set; }

        /// <summary>
        ///    Get overriden and instantiated configurations for an app
        /// </summary>
        public override ResourceList Get(int pageSize, int page)
        {
            // The secret is checked before any lookup. A missing or wrong Secret ends the request
            // with an authentication error, and no configuration is read.
            ValidateSecret();

            var appManager = AppManagerBase.Instance;

            var app = appManager.GetApp(AppName, AppVersion);
            // When the app is not found, all configuration fields stay unset, but the cache
            // timestamp at the end is still filled in.
            if (app != null)
            {
                DefaultConfiguration = app.AppConfiguration.Serialize();

                var adminDs = new InstanceAppConfigurationDataSource();
                // Stored configuration is keyed by app name, app version and system. With no
                // stored row, Configuration and Updated stay null and both enabled flags stay
                // false.
                InstanceAppConfiguration dbConfig = adminDs.Get(AppName, AppVersion, SystemID);
                if (dbConfig != null)
                {
                    Configuration = dbConfig.configuration;
                    Updated = dbConfig.updated.ToString();
                    AdminEnabled = dbConfig.admin_enabled;
                    Enabled = dbConfig.enabled;
                }

                // This client exists only to instantiate the resource below. Locale and OS come
                // from the server thread and process, not from a device. ProtocolVersion is
                // major.minor, for example "3.2".
                var client = new ClientInfo()
                {
                    ApplicationId = (Guid.Empty).ToString(),
                    AppName = this.AppName,
                    AppVersion = this.AppVersion,
                    Locale = Thread.CurrentThread.CurrentUICulture.ToString(),
                    OS = System.Environment.OSVersion.Platform.ToString(),
                    OSversion = System.Environment.OSVersion.Version.ToString(),
                    ProtocolVersion = string.Format("{0}.{1}", app.Major, app.Minor),
                    ClientAppVendor = "WELTADOR",
                };

                if (string.IsNullOrEmpty(ResourceName) == false)
                {
                    // The out parameter replaces app, so after this call app refers to whatever
                    // InstantiateResource returns.
                    Resource resource = appManager.InstantiateResource(ResourceName, client, SystemID, 2 /* both factors: the caller holds the cache secret */, out app);
                    if (resource != null)
                    {                        
                        PropertyInfo[] properties = resource.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                        // Every public instance property marked with
                        // ResourceConfigurationAttribute is serialized into
                        // InstantiatedConfiguration. If several are marked, the last one
                        // enumerated wins.
                        foreach (PropertyInfo info in properties)
                        {
                            ResourceConfigurationAttribute[] attr = (ResourceConfigurationAttribute[])info.GetCustomAttributes(typeof(ResourceConfigurationAttribute), false);
                            if (attr.Length > 0)
                            {
                                // The cast requires the marked property to hold an
                                // AppConfigurationBase. Any other type throws
                                // InvalidCastException.
                                InstantiatedConfiguration = ((AppConfigurationBase)info.GetValue(resource, null)).Serialize();
                            }
                        }
                    }                    
                }
            }

            // This runs whether or not the app was found. A null status leaves AppCacheUpdated
            // null.
            AppUpdateStatus appConfigUpdateStatus = ProductionStorageUtil.GetAppConfigUpdateStatus(null);
            AppCacheUpdated = appConfigUpdateStatus != null ? appConfigUpdateStatus.LastUpdatedUtc.ToString() : null;

            return new ResourceList(this);
        }

        public override ResourceList Delete()
        {
            // Delete only checks the secret and echoes the request. Nothing is removed here.
            ValidateSecret();
            return new ResourceList(this);
        }

        private void ValidateSecret()
        {
            // The comparison is ordinal and case-sensitive. If the CacheSecret setting is missing,
            // it reads as null, no non-empty Secret equals it, and every request is rejected.
            if (string.IsNullOrEmpty(Secret) || Secret != ConfigurationManager.AppSettings["CacheSecret"])
            {
                throw new ObjectModel.Exceptions.CloudAuthorizationException(ObjectModel.Exceptions.CloudAuthorizationException.ErrorType.Authentication, "Invalid Cache Secret");
            }
        }
    }
}
