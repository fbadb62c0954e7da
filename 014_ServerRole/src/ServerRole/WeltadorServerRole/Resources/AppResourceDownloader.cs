/*
 * Keeps one shared connection to the WELTADOR Cloud for the "ITAS" application. It uses that
 * connection to register this server's system and to download app version DLLs and localization
 * satellite files. The connection is a static field, created lazily by GetCloudInstanceStatus or
 * SendRegistration and replaced by ConnectToCloud. The download and listing methods all use it,
 * and the listing methods return null until it reports Connected. Downloads land in
 * AppManager.ResourceDownloadLocation and are then moved, one culture subdirectory deep, into
 * AppManager.ResourceLocation. Failures mostly come back as a false or null result plus an out
 * error string rather than as exceptions.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.BaseResources;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Production;
using Weltador.Cloud.Utils;
using Weltador.TouchApps.OnPremise.ServerRole.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public static class AppResourceDownloader
    {
        /// <summary>
        /// Used both as the ClientInfo application ID and twice as the application name passed to
        /// every CloudConnection built here.
        /// </summary>
        const string APPLICATION_NAME = "ITAS";
        /// <summary>
        /// Each read creates a new data source and queries it again; nothing is cached, so two
        /// reads may return different objects.
        /// </summary>
        public static ServiceInstance CloudConnectionSystem { get { return new ServiceInstanceDataSource().CloudConnectionSystem(); } }
        /// <summary>
        /// Null when no cloud connection system is stored locally; Populate treats null or empty as
        /// not registered.
        /// </summary>
        public static string CloudConnectionSystemID { get { ServiceInstance serviceInstance = CloudConnectionSystem; return serviceInstance == null ? null : serviceInstance.cloud_installation_id; } }
        /// <summary>
        /// False until one of the methods below has created or set the shared connection, and again
        /// after ConnectToCloud fails and stores null.
        /// </summary>
        public static bool Connected { get { return cloudConnection != null && cloudConnection.Connected; } }

        /// <summary>
        /// Shared by all requests in the process; once set, the ?? assignments below keep the
        /// existing connection even when called with a different system ID.
        /// </summary>
        static CloudConnection cloudConnection = null;
        static ClientInfo ci = new ClientInfo() { ApplicationId = APPLICATION_NAME };

        private static string FormatFileName(AppVersion appVersion)
        {
            // For example AppName "Sales" and Version "1.2" give "Sales.1.2.dll".
            return string.Format("{0}.{1}.dll", appVersion.AppName, appVersion.Version);
        }

        /// <summary>
        /// Asks the cloud for the system certificate identified by customer and system ID and
        /// returns its status. Statuses that need explaining also get a message in error. Any
        /// exception is turned into Unknown with the exception message.
        /// </summary>
        private static CloudAdminUtil.ServiceInstanceStatus GetCloudInstanceStatus(string customerID, string systemID, out string error)
        {
            error = string.Empty;

            try
            {
                cloudConnection = cloudConnection ?? new CloudConnection(ci, systemID, APPLICATION_NAME, APPLICATION_NAME, UsageLogUploader.CloudURL);

                // GetOne fetches the cloud's stored certificate record for this customer and
                // system; only its Status is used here.
                SystemCertificate cloudSystemCertificate = cloudConnection.GetOne(new SystemCertificate() { CustomerID = customerID, SystemID = systemID });
                CloudAdminUtil.ServiceInstanceStatus instanceStatus = cloudSystemCertificate.Status;
                // NoTransactionsLeft, Expired, Connected and any other value return with an empty
                // error, so callers can show their own text for them.
                switch (instanceStatus)
                {
                    case CloudAdminUtil.ServiceInstanceStatus.RegPending:
                        error = Resources.CLOUD_REGISTRATION_PENDING;
                        break;
                    case CloudAdminUtil.ServiceInstanceStatus.CustomerDoesNotExist:
                        error = string.Format(Resources.CLOUD_CUSTOMER_DOES_NOT_EXIST, customerID);
                        break;
                    case CloudAdminUtil.ServiceInstanceStatus.Unknown:
                        error = Resources.CLOUD_SYSTEM_STATUS_UNKNOWN;
                        break;
                    case CloudAdminUtil.ServiceInstanceStatus.NoTransactionsLeft:
                    case CloudAdminUtil.ServiceInstanceStatus.Expired:
                    default:
                        break;
                }

                return instanceStatus;
            }
            catch (Weltador.Cloud.ObjectModel.Exceptions.CloudResourceException ex) {
                Trace.TraceError(ex.Message);
                error = ex.Message;
                return CloudAdminUtil.ServiceInstanceStatus.Unknown;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                error = ex.Message;
                return CloudAdminUtil.ServiceInstanceStatus.Unknown;
            }
        }

        public static void Startup()
        {
        }

        /// <summary>
        /// Resolves the customer ID through the local system's service order; First throws
        /// InvalidOperationException if no order matches, and an exception also occurs if no system
        /// is stored.
        /// </summary>
        public static CloudAdminUtil.ServiceInstanceStatus GetRemoteCloudInstanceStatus(out string errorStatus)
        {
            ServiceInstance serviceInstance = CloudConnectionSystem;
            ServiceOrder serviceOrder = new ServiceOrderDataSource().Select(serviceInstance.service_order_id).First();
            return GetCloudInstanceStatus(serviceOrder.weltador_customer_id, serviceInstance.cloud_installation_id, out errorStatus);
        }

        /// <summary>
        /// Returns false with only a trace message, leaving error empty, when no system is stored.
        /// Otherwise it always replaces the shared connection with the result of
        /// UsageLogUploader.ConnectToCloud, so a failed attempt leaves it null.
        /// </summary>
        public static bool ConnectToCloud(out string error)
        {
            error = string.Empty;

            ServiceInstance systemOwner = CloudConnectionSystem;
            if (systemOwner == null)
            {
                Trace.TraceError("Can't connect to WELTADOR Cloud, CloudConnectionSystemID isn't set.");
                return false;
            }
            cloudConnection = UsageLogUploader.ConnectToCloud(systemOwner, false, out error);

            return cloudConnection != null;
        }

        /// <summary>
        /// Registers the given system with the cloud, first looking at any certificate the cloud
        /// already holds. On true, status is empty or holds ConnectToCloud's message; on false it
        /// holds the reason. The service instance and order lookups come before the try block, so
        /// their failures propagate to the caller instead of becoming a status message.
        /// </summary>
        public static bool SendRegistration(string systemID, out string status)
        {
            status = string.Empty;
            // Try to connect to cloud
            cloudConnection = cloudConnection ?? new CloudConnection(ci, systemID, APPLICATION_NAME, APPLICATION_NAME, UsageLogUploader.CloudURL);

            // Get service order & serviceInstance info
            ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(systemID);
            // The customer ID needed by the cloud comes from the service order linked to the local
            // service instance.
            ServiceOrder serviceOrder = new ServiceOrderDataSource().Select(serviceInstance.service_order_id).First();


            SystemCertificate certificate = null;

            try
            {
                // Checks for an existing certificate before sending one, so an already-known
                // system is not registered twice.
                certificate = cloudConnection.GetOne(new SystemCertificate() { CustomerID = serviceOrder.weltador_customer_id, SystemID = systemID});
                
                // A null certificate, or a status not named in this switch, falls through to
                // sending a new certificate below.
                if (certificate != null)
                {
                    switch (certificate.Status)
                    {
                        case CloudAdminUtil.ServiceInstanceStatus.Connected:
                            
                            // Compares the cloud's stored certificate bytes with this
                            // installation's ITAS certificate; only a byte-for-byte match counts
                            // as this installation's own earlier registration.
                            if (EncryptionUtils.AreArraysEqual(certificate.Certificate, EncryptionUtils.GetITASCertificate().GetRawCertData()))
                            {
                                // The local status is set to RegPending and saved before
                                // connecting, so the page shows it as pending even if
                                // ConnectToCloud fails.
                                serviceInstance.service_instance_status = CloudAdminUtil.ServiceInstanceStatus.RegPending.ToString();
                                ProductionStorageUtil.SaveServiceInstance(serviceInstance);
                                if (ConnectToCloud(out status))
                                {
                                    return true;
                                }
                                return false;
                            }
                            else
                            {
                                status = "System already activated for another TAS installation.";
                                return false;
                            }

                        // Only the in-memory status is updated in this branch; the call still
                        // returns false so the page reports that approval is awaited.
                        case CloudAdminUtil.ServiceInstanceStatus.RegPending:
                            if (CloudAdminUtil.GetStatus(serviceInstance) != CloudAdminUtil.ServiceInstanceStatus.RegPending)
                            {
                                serviceInstance.service_instance_status = CloudAdminUtil.ServiceInstanceStatus.RegPending.ToString();
                            }

                            status = "Cloud registration awaiting approval.";
                            return false;
                        case CloudAdminUtil.ServiceInstanceStatus.CustomerDoesNotExist:
                            status = string.Format(Resources.CLOUD_CUSTOMER_DOES_NOT_EXIST, serviceOrder.weltador_customer_id);
                            return false;
                        case CloudAdminUtil.ServiceInstanceStatus.NoTransactionsLeft:
                        case CloudAdminUtil.ServiceInstanceStatus.Expired:
                        case CloudAdminUtil.ServiceInstanceStatus.Unknown:
                            status = "Unexpected status: " + certificate.Status.ToString();
                            return false;
                    }
                }

                // Send system certificate to cloud
                certificate = new SystemCertificate()
                {
                    CustomerID = serviceOrder.weltador_customer_id,
                    SystemID = systemID,
                    InstallationID = serviceInstance.cloud_installation_id,
                    Certificate = EncryptionUtils.GetITASCertificate().GetRawCertData()
                };
                // PutOne sends this installation's certificate; the status in the reply decides
                // the result.
                SystemCertificate cloudSystemCertificate = cloudConnection.PutOne(certificate);
                if (cloudSystemCertificate != null)
                {
                    // Only a RegPending reply counts as success, and only then is the local
                    // instance marked pending and saved.
                    switch (cloudSystemCertificate.Status)
                    {
                        case CloudAdminUtil.ServiceInstanceStatus.RegPending:
                            serviceInstance.service_instance_status = CloudAdminUtil.ServiceInstanceStatus.RegPending.ToString();
                            ProductionStorageUtil.SaveServiceInstance(serviceInstance);
                            return true;
                        case CloudAdminUtil.ServiceInstanceStatus.NoTransactionsLeft:
                        case CloudAdminUtil.ServiceInstanceStatus.Expired:
                        case CloudAdminUtil.ServiceInstanceStatus.Connected:
                        case CloudAdminUtil.ServiceInstanceStatus.CustomerDoesNotExist:
                        case CloudAdminUtil.ServiceInstanceStatus.Unknown:
                        default:
                            status = "Unexpected status: " + cloudSystemCertificate.Status.ToString();
                            return false;
                    }
                }
                else
                {
                    // A null reply means the cloud accepted no certificate, reported as a failure.
                    status = "Didn't receive a response for the sent request.";
                    return false;
                }
            }
            catch (Weltador.Cloud.ObjectModel.Exceptions.CloudResourceException ex) {
                Trace.TraceError(ex.Message);
                status = ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                status = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Buffers the whole download in memory first so that an empty response can be rejected
        /// before any file is created. For example downloadDir "D", culture "de-DE" and file name
        /// "X.dll" write "D\de-DE\X.dll", overwriting an existing file.
        /// </summary>
        internal static bool DownloadAppResourceLocalization(AppResourceLocalization appResourceLocalization, string downloadDir, out string error)
        {
            error = string.Empty;
            try
            {
                // Throws, and so returns false through the catch, if no shared connection exists
                // yet.
                Stream stream = cloudConnection.BinaryGet(appResourceLocalization);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    if (memoryStream.Length == 0)
                    {
                        error = string.Format("Recieved empty localization file: '{0}'.", appResourceLocalization.FileName);
                        Trace.TraceError(error);
                        return false;
                    }

                    // CopyTo left the position at the end; it must be rewound or nothing would be
                    // written to the file.
                    memoryStream.Position = 0;
                    string cultureDir = Path.Combine(downloadDir, appResourceLocalization.Culture);
                    if (!Directory.Exists(cultureDir))
                    {
                        Directory.CreateDirectory(cultureDir);
                    }

                    using (FileStream fileStream = new FileStream(Path.Combine(cultureDir, appResourceLocalization.FileName), FileMode.Create, FileAccess.Write))
                    {
                        memoryStream.CopyTo(fileStream);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Appends the inner exception's message, if any, after a space so both show in one
                // line.
                error = ex.Message + (ex.InnerException!=null ? " " + ex.InnerException.Message : "");
                Trace.TraceError(error);
                return false;
            }
        }

        /// <summary>
        /// Downloads every given localization into the download directory, then moves the results
        /// into the resource location. Both directories must already exist; neither is created
        /// here.
        /// </summary>
        public static bool DownloadAppResourceLocalizations(List<AppResourceLocalization> appResourceLocalizations, out string error)
        {
            error = string.Empty;

            try
            {
                if (!Directory.Exists(AppManager.ResourceLocation))
                {
                    error = string.Format(Resources.ERROR_RESOURCE_LOCATION, AppManager.ResourceLocation);
                    return false; ;
                }

                if (!Directory.Exists(AppManager.ResourceDownloadLocation))
                {
                    error = string.Format(Resources.ERROR_RESOURCE_DOWNLOAD_LOCATION, AppManager.ResourceDownloadLocation);
                    return false;
                }

                string downloadDir = AppManager.ResourceDownloadLocation;

                // Loop through all the specified localizations and download files.
                foreach (AppResourceLocalization appLocalization in appResourceLocalizations)
                {
                    // Stops at the first failed download, leaving files downloaded so far in the
                    // download directory.
                    if (!DownloadAppResourceLocalization(appLocalization, downloadDir, out error))
                    {
                        return false;
                    }
                }

                // The return value of this move is not checked; error may be overwritten by it.
                MoveDownloadableFiles(out error);
                // Files that already exist at the destination are skipped with a trace and stay in
                // the download directory.
                foreach (string file in Directory.EnumerateFiles(downloadDir, "*.dll"))
                {
                    FileInfo fileInfo = new FileInfo(file);
                    string destFile = Path.Combine(AppManager.ResourceLocation, fileInfo.Name);
                    if (File.Exists(destFile))
                    {
                        Trace.TraceError(String.Format("App resource file: '{0}' already exists.", destFile));
                        continue;
                    }
                    File.Move(file, destFile);
                }

                // Waits two seconds before reporting success.
                Thread.Sleep(2000);

                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message:"");
                Trace.TraceError(error);
                return false;
            }
        }

        /// <summary>
        /// Streams the version DLL straight into the root of downloadDir under the name from
        /// FormatFileName, overwriting any file of that name; unlike localizations, an empty
        /// response still produces an empty file.
        /// </summary>
        internal static bool DownloadAppVersion(string appName, string version, string downloadDir, out string error)
        {
            error = string.Empty;

            try
            {
                // The version is requested for the currently stored system;
                // CloudConnectionSystemID is null if none is stored.
                AppVersion appVersion = new AppVersion()
                {
                    SystemID = CloudConnectionSystemID,
                    AppName = appName,
                    Version = version,
                };
                Stream stream = cloudConnection.BinaryGet(appVersion);
                using (FileStream fileStream = new FileStream(Path.Combine(downloadDir, FormatFileName(appVersion)), FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                }

                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : "");
                Trace.TraceError(error);
                return false;
            }
        }

        /// <summary>
        /// Downloads each version into the download directory only; moving them into the resource
        /// location is left to Download, which calls MoveDownloadableFiles afterwards.
        /// </summary>
        public static bool DownloadAppVersions(List<AppVersion> appVersions, out string error)
        {
            error = string.Empty;

            try
            {
                if (!Directory.Exists(AppManager.ResourceLocation))
                {
                    error = string.Format(Resources.ERROR_RESOURCE_LOCATION, AppManager.ResourceLocation);
                    return false; ;
                }

                if (!Directory.Exists(AppManager.ResourceDownloadLocation))
                {
                    error = string.Format(Resources.ERROR_RESOURCE_DOWNLOAD_LOCATION, AppManager.ResourceDownloadLocation);
                    return false;
                }

                string downloadDir = AppManager.ResourceDownloadLocation;

                // Loop through all the specified app versions and download files.
                foreach (AppVersion appVersion in appVersions)
                {
                    // Stops at the first failed version; DLLs downloaded before it remain in the
                    // download directory.
                    if (!DownloadAppVersion(appVersion.AppName, appVersion.Version, downloadDir, out error))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : "");
                Trace.TraceError(error);
                return false;
            }
        }

        /// <summary>
        /// Runs versions first, then localizations; an empty list skips its step, and the first
        /// failing step ends the call.
        /// </summary>
        public static bool Download(List<AppVersion> appVersions, List<AppResourceLocalization> localizations, out string error)
        {
            error = string.Empty;

            if (appVersions.Count > 0 && !DownloadAppVersions(appVersions, out error))
            {
                return false;
            }

            if (localizations.Count > 0 && !DownloadAppResourceLocalizations(localizations, out error))
            {
                return false;
            }

            // When only app versions are given, this final call is what moves their DLLs into the
            // resource location.
            return MoveDownloadableFiles(out error);
        }


        /// <summary>
        /// Moves *.dll files from the top level of sourceDir only, creating destDir if needed. A
        /// file whose name already exists in destDir is skipped and stays in sourceDir, so it is
        /// found again on the next move.
        /// </summary>
        private static bool MoveFiles(string sourceDir, string destDir, out string error)
        {
            error = string.Empty;

            try
            {
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }

                foreach (string file in Directory.EnumerateFiles(sourceDir, "*.dll"))
                {
                    FileInfo fileInfo = new FileInfo(file);
                    string destFile = Path.Combine(destDir, fileInfo.Name);
                    if (File.Exists(destFile))
                    {
                        Trace.TraceError(String.Format("App resource file: '{0}' already exists.", destFile));
                        continue;
                    }
                    File.Move(file, destFile);
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : "");
                Trace.TraceError(error);
                return false;
            }
        }

        /// <summary>
        /// Mirrors the download directory one level deep: root DLLs go to ResourceLocation and each
        /// subdirectory's DLLs go to a same-named subdirectory there. For example
        /// Download\de-DE\X.dll goes to Resources\de-DE\X.dll.
        /// </summary>
        internal static bool MoveDownloadableFiles(out string error)
        {
            error = string.Empty;

            // Move files in root download dir
            if(!MoveFiles(AppManager.ResourceDownloadLocation, AppManager.ResourceLocation, out error))
            {
                return false;
            }

            // Move any other files in culture dir.
            DirectoryInfo directoryInfo = new DirectoryInfo(AppManager.ResourceDownloadLocation);
            // Deeper subdirectories are not visited, and the emptied culture directories are not
            // removed.
            foreach (DirectoryInfo dirInfo in directoryInfo.EnumerateDirectories())
            {
                // Stops at the first subdirectory whose move fails; directories already moved stay
                // moved.
                if(!MoveFiles(dirInfo.FullName, Path.Combine(AppManager.ResourceLocation, dirInfo.Name), out error))
                {
                    return false;
                }
            }

            // Waits two seconds after all moves before returning success.
            Thread.Sleep(2000);

            return true;
        }

        /// <summary>
        /// Returns null with an empty error when not connected, and null with the exception message
        /// when the request fails, so callers must check both.
        /// </summary>
        internal static List<AppVersion> GetAvailableAppVersions(out string error)
        {
            error = string.Empty;
            if (!Connected)
            {
                return null;
            }
            try
            {
                AppVersion appVersion = new AppVersion()
                {
                    SystemID = CloudConnectionSystemID,
                };
                // Each received version is copied into a new list and traced.
                List<AppVersion> received = cloudConnection.Get(appVersion, 0, 0);
                List<AppVersion> versionList = new List<AppVersion>();
                foreach (AppVersion appVer in received)
                {
                    Trace.TraceInformation("Adding AppVersion:" + appVer);
                    versionList.Add(appVer);
                }
                return versionList;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Lists the localizations the cloud offers for this system, minus any whose satellite
        /// assembly is already loaded; returns null as GetAvailableAppVersions does.
        /// </summary>
        internal static IEnumerable<AppResourceLocalization> GetAvailableAppResourceLocalizations(out string error)
        {
            error = string.Empty;
            if (!Connected)
            {
                return null;
            }
            try
            {
                AppManagerBase appManager = AppManagerBase.Instance;
                AppResourceLocalization localization = new AppResourceLocalization()
                {
                    SystemID = CloudConnectionSystemID,
                };

                List<AppResourceLocalization> received = cloudConnection.Get(localization, 0, 0);
                List<AppResourceLocalization> localizationList = new List<AppResourceLocalization>();
                foreach (AppResourceLocalization locData in received)
                {
                    Trace.TraceInformation("Adding AppResourceLocalization:" + locData);
                    // A localization is kept only if the app manager reports no loaded satellite
                    // assembly with the same name, version and culture, so the result lists just
                    // what still needs downloading.
                    if (!appManager.SatelliteAssemblyLoaded(locData.AssemblyName, locData.AssemblyVersion, locData.Culture))
                    {
                        localizationList.Add(locData);
                    }
                }
                return localizationList;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

    }
}
