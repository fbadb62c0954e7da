/*
 * Reports an application's configuration state to a caller that presents the configured cache
 * secret, and can restart the hosting role. Get and Delete both call ValidateSecret first, so each
 * fails with an authentication error unless Secret matches the CacheSecret app setting. Get fills
 * this same object with several values: the app manager's default configuration, the per-system
 * stored configuration, the configuration of an optionally named resource, and the production
 * cache update time. It then returns the object as a one-item list. Delete asks the Azure role
 * instance to recycle.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Production;
using Weltador.Cloud.AdminDb;
using System.Threading;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Scripting.ServerOperation;
using Microsoft.WindowsAzure.ServiceRuntime;
using Weltador.Cloud.ObjectModel.Exceptions;
using System.Configuration;

namespace Weltador.Cloud.BaseResources
{
    class AppConfiguration : Resource
    {
        [Field("APP_NAME")]
        public string AppName { get; set; }

        [Field("APP_VERSION")]
        public string AppVersion { get; set; }

        [Field("SYSTEM_ID")]
        public string SystemID { get; set; }

        [Field("DEFAULT_CONFIGURATION")]
        public string DefaultConfiguration { get; set; }

        [Field("CONFIGURATION")]
        public string Configuration { get; set; }

        [Field("INSTANTIATED_CONFIGURATION")]
        public string InstantiatedConfiguration { get; set; }

        [Field("UPDATED")]
        public string Updated { get; set; }

        [Field("ADMIN_ENABLED")]
        public bool AdminEnabled { get; set; }

        [Field("ENABLED")]
        public bool Enabled { get; set; }

        [Field("APP_CACHE_UPDATED")]
        public string AppCacheUpdated { get; set; }

        [Field("RESOURCE_NAME")]
        public string ResourceName { get; set; }

        [Field("SECRET")]
        public string Secret { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            ValidateSecret();

            // When this app name and version are unknown, the configuration fields keep whatever
            // the request supplied, and only AppCacheUpdated is filled below.
            App app = AppManager.GetAppManager().GetApp(AppName, AppVersion);
            if(app != null)
            {
                DefaultConfiguration = app.AppConfiguration.Serialize();

                InstanceAppConfigurationDataSource iacds = new InstanceAppConfigurationDataSource();
                // The row is looked up by app, version and system. When no row exists,
                // Configuration, Updated and both enabled flags keep their incoming values.
                InstanceAppConfiguration iap = iacds.Get(AppName, AppVersion, SystemID);
                if (iap != null)
                {
                    Configuration = iap.configuration;
                    Updated = iap.updated.ToString();
                    AdminEnabled = iap.admin_enabled;
                    Enabled = iap.enabled;
                }

                // This client description is used only to instantiate the named resource.
                // ProtocolVersion is built from the app's Major and Minor, so 2 and 5 give "2.5".
                ClientInfo clientInfo = new ClientInfo()
                {
                    ApplicationId = (new Guid()).ToString(),
                    AppName = AppName,
                    AppVersion = AppVersion,
                    Locale = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(),
                    OS = Environment.OSVersion.Platform.ToString(),
                    OSversion = Environment.OSVersion.Version.ToString(),
                    ProtocolVersion = String.Format("{0}.{1}", app.Major, app.Minor),
                    ClientAppVendor = "WELTADOR"
                };

                if (!String.IsNullOrEmpty(ResourceName))
                {
                    App appDescriptorFile;
                    Resource resource = AppManager.GetAppManager().InstantiateResource(ResourceName, clientInfo, SystemID, out appDescriptorFile);
                    if(resource != null)
                    {
                        Type t = resource.GetType();
                        // Scans the resource's public instance properties for
                        // ResourceConfigurationAttribute. If several properties carry it, the last
                        // one visited sets InstantiatedConfiguration.
                        foreach (var p in t.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                        {
                            ResourceConfigurationAttribute[] confAttrs = (ResourceConfigurationAttribute[])p.GetCustomAttributes(typeof(ResourceConfigurationAttribute),false);
                            if (confAttrs.Length > 0)
                            {
                                AppConfigurationBase ac = (AppConfigurationBase)p.GetValue(resource, null);
                                InstantiatedConfiguration = ac.Serialize();
                            }
                        }
                    }
                }
            }

            // This runs whether or not the app was found. A null status leaves AppCacheUpdated
            // null.
            AppUpdateStatus status = ProductionStorageUtil.GetAppConfigUpdateStatus(null);
            AppCacheUpdated = (status == null) ? null : status.LastUpdated.ToString();

            return new ResourceList() { this };
        }

        public override ResourceList Delete()
        {
            ValidateSecret();
            // Requests a restart of the hosting role instance and returns this resource straight
            // away.
            RoleEnvironment.RequestRecycle();
            return new ResourceList() { this };
        }

        private void ValidateSecret()
        {
            // An empty request secret never passes, even when the setting is missing. An empty
            // secret and a mismatch both reach the exception.
            if (!String.IsNullOrEmpty(this.Secret) && Secret == ConfigurationManager.AppSettings["CacheSecret"])
            {
                return;
            }

            throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.Authentication, "Invalid Cache Secret");
        }
    }
}
