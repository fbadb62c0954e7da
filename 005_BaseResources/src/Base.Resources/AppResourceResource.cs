/*
 * Lists and serves localized satellite resource assemblies for apps that are enabled for a given
 * system. Get walks the app manager's satellite file list and pairs each entry with the app file
 * whose assembly name plus ".resources" and whose assembly version match. It keeps the entry only
 * when that app and version are admin-enabled in the system's instance configuration. BinaryGet
 * finds one satellite by assembly name, version and culture and returns its bytes as a stream. It
 * returns null when any key is missing or nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Cloud.ObjectModel;
using System.IO;
using Weltador.Cloud.Production;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Scripting.ServerOperation;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.BaseResources.Properties;
using System.Reflection;
using Weltador.Cloud.Scripting.Helpers;
using System.Xml.XPath;

namespace Weltador.Cloud.BaseResources
{
    public class AppResourceLocalization : Resource
    {
        [Field]
        public string SystemID { get; set; }

        [Field]
        public string AppName { get; set; }

        [Field]
        public string Version { get; set; }

        [Field]
        public string AssemblyName { get; set; }

        [Field]
        public string AssemblyVersion { get; set; }

        [Field]
        public string FileName { get; set; }

        [Field]
        public string Culture { get; set; }


        /// <summary>
        /// Returns true when at least one row for this exact app name and version has admin_enabled
        /// set. A null list yields false.
        /// </summary>
        private bool AppEnabled(List<InstanceAppConfiguration> appConfigurations, string appName, string version)
        {
            return appConfigurations == null ? false : appConfigurations.Where(ac => ac.app_name == appName && ac.version == version && ac.admin_enabled).Count() > 0;
        }

        public override ResourceList Get(int pageSize, int page)
        {
            ResourceList resourceResult = new ResourceList();

            AppManager appManager = AppManager.GetAppManager();
            List<FileEntry> appFileEntries = appManager.GetFileList();
            List<FileEntry> satelliteAssemblyList = appManager.GetSatelliteFileList();

            InstanceAppConfigurationDataSource iacds = new InstanceAppConfigurationDataSource();
            // The as cast gives null when the data source returns another collection type, and
            // AppEnabled then treats nothing as enabled.
            List<InstanceAppConfiguration> appConfigurations = iacds.SelectForSystemId(SystemID) as List<InstanceAppConfiguration>;
            
            foreach (FileEntry fileEntry in satelliteAssemblyList)
            {

                DateTime timeStamp;
                if (!DateTime.TryParse(fileEntry.UploadTime, out timeStamp))
                {
                    timeStamp = DateTime.MinValue;
                }
                
                // Only the first matching app file is used. For example, a satellite named
                // Foo.resources at version 1.0 pairs with app file Foo at 1.0, and that file's
                // AppName and AppVersion decide the enable check.
                FileEntry fe = appFileEntries.Where(x => (x.AssemblyName + ".resources" == fileEntry.AssemblyName && x.AssemblyVersion == fileEntry.AssemblyVersion)).FirstOrDefault();
                if(fe != null)
                {
                    if (AppEnabled(appConfigurations, fe.AppName, fe.AppVersion))
                    {
                        AppResourceLocalization localization = new AppResourceLocalization()
                        {
                            AssemblyName = fileEntry.AssemblyName,
                            AssemblyVersion = fileEntry.AssemblyVersion,
                            FileName = fileEntry.FileName,
                            Culture = fileEntry.Culture,
                            AppName = fe.AppName,
                            Version = fe.AppVersion
                        };

                        resourceResult.Add(localization);
                    }
                }

                
            }

            return resourceResult;

        }

        public override Stream BinaryGet()
        {
            // All three keys are required because culture is what separates satellites of the same
            // assembly and version.
            if (string.IsNullOrEmpty(AssemblyName) || string.IsNullOrEmpty(AssemblyVersion) || string.IsNullOrEmpty(Culture))
            {
                return null;
            }

            FileEntry feSatellite = AppManager.GetAppManager().GetSatelliteFileList().FirstOrDefault(x => x.AssemblyName == AssemblyName && x.AssemblyVersion == AssemblyVersion && x.Culture == Culture);

            if (feSatellite == null)
            {
                return null;
            }

            // The vendor comes from the matched list entry, since the request carries none.
            byte[] sateliteFileByteArray = AppManager.GetAppManager().GetAppSatelliteAssembly(AssemblyName, AssemblyVersion, feSatellite.Vendor, Culture);

            if (sateliteFileByteArray == null)
            {
                return null;
            }

            MemoryStream stream = new MemoryStream(sateliteFileByteArray);
            return stream;
        }
    }
}
