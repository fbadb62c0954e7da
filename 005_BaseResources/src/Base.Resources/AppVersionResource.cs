/*
 * Lists the app versions a system may use and streams an app's assembly for download. Get requires
 * SystemID and confirms that the service instance exists. It then walks the app manager's file
 * list and keeps entries whose vendor starts with a fixed prefix (compared case-insensitively) and
 * whose name and version are admin-enabled for that system. It returns one AppVersion per kept
 * entry. BinaryGet requires AppName and Version, checks that the app and its loaded assembly
 * exist, records a download log row and returns the assembly bytes.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.BaseResources.Properties;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Production;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;

namespace Weltador.Cloud.BaseResources
{
    public class AppVersion : Resource
    {
        [Field]
        public string SystemID { get; set; }

        [Field]
        public string AppName { get; set; }

        [Field]
        public string Version { get; set; }

        [Field]
        public string Description { get; set; }

        [Field]
        public DateTime? UploadTime { get; set; }

        [Field]
        public string AssemblyName { get; set; }

        [Field]
        public string AssemblyVersion { get; set; }
        
        [Field]
        public string FileName { get; set; }

        [Field]
        public string FileVersion { get; set; }
        
        [Field]
        public string Culture { get; set; }

        [Field]
        public string Vendor { get; set; }

        [Field]
        public string Visibility { get; set; }

        /// <summary>
        /// Builds the message text, for example "AppName is mandatory."
        /// </summary>
        private string MandatoryFieldError(string name)
        {
            return String.Format("{0} is mandatory.", name);
        }

        /// <summary>
        /// Returns true when at least one admin-enabled row exists for this exact name and version.
        /// A null list yields false.
        /// </summary>
        private bool AppEnabled(List<InstanceAppConfiguration> appConfigurations, string appName, string version)
        {
            return appConfigurations == null ? false : appConfigurations.Where(ac => ac.app_name == appName && ac.version == version && ac.admin_enabled).Count() > 0;
        }

        /// <summary>
        /// Logging is best effort. Any failure is traced and swallowed, including a SystemID that
        /// yields no instance, so the download still proceeds.
        /// </summary>
        void LogDownload()
        {
            try
            {
                ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(SystemID);
                CloudAppVersionDownloadLogDataSource download = new CloudAppVersionDownloadLogDataSource();
                download.Insert(new CloudAppVersionDownloadLog() { service_instance_id = instance.service_instance_id, app_name = AppName, version = Version });
            }
            catch (Exception e)
            {
                // GetBaseException reports the innermost exception's message.
                Trace.TraceError("AppVersion.Logdownload: " + e.GetBaseException().Message);
            }
        }

        public override Stream BinaryGet()
        {
            // When both fields are missing, the second check overwrites the first message, so the
            // error names Version.
            string err = String.Empty;
            if (String.IsNullOrEmpty(AppName))
            {
                err = MandatoryFieldError("AppName");
            }
            if (String.IsNullOrEmpty(Version))
            {
                err = MandatoryFieldError("Version");
            }
            if (!String.IsNullOrEmpty(err))
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.ResourceNotFound, err);
            }

            App app = AppManager.GetAppManager().GetApp(AppName, Version);
            if (app == null)
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.ResourceNotFound, String.Format(Resources.ERROR_APP_NOT_FOUND, AppName, Version));
            }
            // The loaded assembly is only checked for presence here. The bytes returned below come
            // from a separate GetAppAssembly call.
            Assembly assembly = app.Assembly;
            if (assembly == null)
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.ResourceNotFound, String.Format(Resources.ERROR_APP_ASSEMBLY_NOT_FOUND, AppName, AssemblyVersion));
            }
            // The log row is written before the bytes are fetched, so a later failure to fetch
            // still leaves a row.
            LogDownload();
            byte[] assemblyByteArray = AppManager.GetAppManager().GetAppAssembly(AppName, Version);
            MemoryStream stream = new MemoryStream(assemblyByteArray);
            return stream;

        }

        public override ResourceList Get(int pageSize, int page)
        {
            string err = String.Empty;
            if (String.IsNullOrEmpty(SystemID))
            {
                err = MandatoryFieldError("SystemID");
            }


            if (!String.IsNullOrEmpty(err))
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.ResourceNotFound, err);
            }

            // An unknown system is reported as an authorization error, not as resource-not-found.
            ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(SystemID);

            if (instance == null)
            {
                throw new CloudAuthorizationException(CloudAuthorizationException.ErrorType.MissingSystem, string.Format(Resources.ERROR_SYSTEM_DOES_NOT_EXIST, SystemID));
            }

            InstanceAppConfigurationDataSource iacds = new InstanceAppConfigurationDataSource();
            List<InstanceAppConfiguration> appConfigurations = iacds.SelectForSystemId(SystemID) as List<InstanceAppConfiguration>;

            ResourceList resourceResult = new ResourceList();
            foreach (FileEntry fileEntry in AppManager.GetAppManager().GetFileList().Where(fe => fe.Vendor.ToUpper().StartsWith("WELTADOR")))
            {
                Trace.TraceInformation("Checking configuration for App Version '{0} - {1}'.", fileEntry.AppName, fileEntry.AppVersion);
                if (!AppEnabled(appConfigurations, fileEntry.AppName, fileEntry.AppVersion))
                {
                    Trace.TraceInformation("App Version not enabled");
                    continue;
                }

                string date = fileEntry.UploadTime;
                DateTime timeStamp;
                // Upload times are parsed with the invariant culture, and text without a zone is
                // read as UTC. Unparseable text becomes DateTime.MinValue instead of failing the
                // whole listing.
                if (!DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out timeStamp))
                {
                    timeStamp = DateTime.MinValue;
                }

                AppVersion version = new AppVersion()
                {
                    AppName = fileEntry.AppName,
                    Version = fileEntry.AppVersion,
                    Description = fileEntry.Description,
                    UploadTime = timeStamp,
                    AssemblyName = fileEntry.AssemblyName,
                    AssemblyVersion = fileEntry.AssemblyVersion,
                    FileName = fileEntry.FileName,
                    FileVersion = fileEntry.FileVersion,
                    Culture = fileEntry.Culture,
                    Vendor = fileEntry.Vendor,
                    Visibility = fileEntry.Visibility
                };


                resourceResult.Add(version);
            }

            return resourceResult;
        }
    }
}
