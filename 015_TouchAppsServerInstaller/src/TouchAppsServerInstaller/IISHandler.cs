/*
 * Wraps one IIS ServerManager to set up a web site: it creates an application pool and a site that
 * share one name, finds the IIS base directory, prepares the site's subfolders with write rights,
 * and adds bindings. Every method with an optional name falls back to DEFAULT_SITE_NAME, so site
 * and pool line up when they are called with the same argument. Changes made through the shared
 * manager take effect only at CommitChanges. CreateSite leaves the new site stopped, and the start
 * and stop methods expect the site or pool to exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices;

using Microsoft.Web.Administration;


namespace TouchAppsServerInstaller
{
    public class IISHandler
    {
        /// <summary>
        /// Serves as the default name of the site and of its application pool, and as the site's
        /// folder name under the IIS base directory.
        /// </summary>
        public const string DEFAULT_SITE_NAME = "WELTADOR Touch Apps Server";
        public const string DEFAULT_PROTOCOL = "http";
        /// <summary>
        /// Default port used in the binding strings built by CreateSite and AddBinding, e.g.
        /// "*:8080:".
        /// </summary>
        public const int DEFAULT_SITE_PORT = 8080;

        /// <summary>
        /// Name of the IIS default site whose folder IISRootPath uses to find the IIS base
        /// directory.
        /// </summary>
        private const string DEFAULT_WEB_SITE = "Default Web Site";
        private const string HTTPS_BINDING_NAME = "WebHttpBinding_IDownlinkInterface_Transport";



        /// <summary>
        /// One manager serves the whole object: additions and edits made through it stay pending
        /// until CommitChanges writes them, and every lookup reads through it.
        /// </summary>
        private ServerManager iisManager;

        public IISHandler()
        {
            iisManager = new ServerManager();
        }

        /// <summary>
        /// Scans the appSettings entries of the site's configuration and returns the value of the
        /// first entry whose key equals name exactly; returns null when none matches.
        /// </summary>
        public string GetAppConfigValue(string name, string siteName = null)
        {
            var configuration = iisManager.GetWebConfiguration(siteName);

            var appSettingsSection = configuration.GetSection("appSettings");

            var appSettingsCollection = appSettingsSection.GetCollection();

            foreach (var setting in appSettingsCollection)
            {
                if (setting["key"].Equals(name))
                {
                    return setting["value"].ToString();
                }
            }
            return null;
        }

        public bool SiteExists(string siteName = null)
        {
            return iisManager.Sites[siteName ?? DEFAULT_SITE_NAME] != null;
        }

        public bool AppPoolExists(string siteName = null)
        {
            // Pools are looked up by the site name, matching CreateAppPool and CreateSite, which
            // give the pool the site's name.
            return iisManager.ApplicationPools[siteName ?? DEFAULT_SITE_NAME] != null;
        }

        public void CreateAppPool(string siteName = null)
        {
            // An existing pool is left as it is, so its runtime version and identity are not
            // reset.
            if (AppPoolExists(siteName))
            {
                return;
            }

            //creating a new Application Pool
            var myApplicationPool = iisManager.ApplicationPools.Add(siteName ?? DEFAULT_SITE_NAME);

            //setting '.NET CLR version' to v4.0
            myApplicationPool.ManagedRuntimeVersion = "v4.0";

            //setting 'Identity' to NetworkService
            myApplicationPool.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;

            //commiting changes to iis

            iisManager.CommitChanges();

            return;
        }

        /// <summary>
        /// Tries three sources in turn and stops at the first that works, returning null when all
        /// fail; callers combine the result with a site name, and Path.Combine throws on a null
        /// argument.
        /// </summary>
        public string IISRootPath
        {
            get
            {
                Trace.TraceInformation("Looking for Default Web Site.");

                //Try to find the existing Default Web Site path
                var defaultWebSite = iisManager.Sites[DEFAULT_WEB_SITE];

                if (defaultWebSite != null)
                {
                    var app = defaultWebSite.Applications[0];

                    if (app != null)
                    {
                        var virtualDir = app.VirtualDirectories[0];

                        if (virtualDir != null)
                        {
                            string path = virtualDir.PhysicalPath;

                            Trace.TraceInformation("Found: " + path);

                            // Expands %SystemDrive% so the path can be resolved; e.g.
                            // %SystemDrive%\inetpub\wwwroot with SystemDrive C: gives
                            // C:\inetpub\wwwroot, whose parent C:\inetpub is returned.
                            DirectoryInfo directory = new DirectoryInfo(path.Replace("%SystemDrive%", Environment.GetEnvironmentVariable("SystemDrive")));

                            return directory.Parent.FullName;
                        }
                    }
                }
                else
                {
                    Trace.TraceInformation("Didn't find Default Web Site.");

                    Trace.TraceInformation(@"Looking for directory: %SystemDrive%\inetpub");

                    var systemDrive = Environment.GetEnvironmentVariable("SystemDrive");

                    // "C:" alone would resolve to the current directory on that drive, so the
                    // backslash makes it the drive root, giving C:\inetpub.
                    if (!systemDrive.EndsWith("\\"))
                    {
                        systemDrive += "\\";
                    }

                    var path = Path.Combine(new DirectoryInfo(systemDrive).FullName, "inetpub");

                    if (Directory.Exists(path))
                    {
                        Trace.TraceInformation("Found: " + path);

                        return path;
                    }
                    else
                    {
                        Trace.TraceInformation(string.Format("Directory: '{0}' doesn't exist.", path));

                        Trace.TraceInformation("Looking for DirectoryEntry: \"IIS://localhost/W3SVC\"");

                        // Last source: the W3SVC node of the IIS metabase, read through ADSI.
                        DirectoryEntry webRoot = new DirectoryEntry("IIS://localhost/W3SVC");

                        PropertyValueCollection pvc = webRoot.Properties["LogFileDirectory"];
                        if (pvc != null)
                        {
                            try
                            {
                                string iisLogPath = pvc.Value.ToString();

                                Trace.TraceInformation(string.Format("Found IIS LogFileDirectory: '{0}'.", iisLogPath));

                                DirectoryInfo directory = new DirectoryInfo(iisLogPath);

                                // Climbs two levels from the log folder, e.g.
                                // C:\inetpub\logs\LogFiles gives C:\inetpub.
                                return directory.Parent.Parent.FullName;
                            }
                            catch (Exception ex)
                            {
                                // Also reached when the property has no value, since calling
                                // ToString on it throws, so the getter returns null here instead
                                // of failing.
                                Trace.TraceWarning("Couldn't find IIS base path: " + ex.GetBaseException().Message);

                                return null;
                            }
                        }
                    }
                }

                Trace.TraceWarning("Couldn't find IIS base path.");

                return null;
            }
        }

        /// <summary>
        /// Returns null when no site has the name, which SiteExists and CreateSite check for.
        /// </summary>
        public Site GetSite(string siteName = null)
        {
            return iisManager.Sites[siteName ?? DEFAULT_SITE_NAME];
        }

        public ObjectState StopSite(string siteName = null)
        {
            // The site must exist, because a null site throws here; a site that is already stopped
            // is not stopped again and the method reports Stopped.
            if (GetSite(siteName).State != ObjectState.Stopped)
            {
                return GetSite(siteName).Stop();
            }

            return ObjectState.Stopped;
        }

        public ObjectState StartSite(string siteName = null)
        {
            return GetSite(siteName).Start();
        }

        public ApplicationPool GetApplicationPool(string applicationPoolName = null)
        {
            return iisManager.ApplicationPools[applicationPoolName ?? DEFAULT_SITE_NAME];
        }

        public ObjectState StopApplicationPool(string applicationPoolName = null)
        {
            // The pool must exist; an already stopped pool is left alone and Stopped is returned.
            if (GetApplicationPool(applicationPoolName).State != ObjectState.Stopped)
            {
                return GetApplicationPool(applicationPoolName).Stop();
            }

            return ObjectState.Stopped;
        }

        public ObjectState StartApplicationPool(string applicationPoolName = null)
        {
            return GetApplicationPool(applicationPoolName).Start();
        }

        /// <summary>
        /// Creates the directory if it is missing, then grants DatabaseHandler.DefaultUser write
        /// rights through two rules.
        /// </summary>
        private void SetupDirectory(string path)
        {
            DirectoryInfo directoryInfo;

            if (Directory.Exists(path))
            {
                directoryInfo = new DirectoryInfo(path);
            }
            else
            {
                directoryInfo = Directory.CreateDirectory(path);
            }

            DirectorySecurity rootSecurity;
            try
            {
                rootSecurity = directoryInfo.GetAccessControl();
            }
            catch (PlatformNotSupportedException)
            {
                // Mono on Linux has no Windows access rules: the directory keeps its file permissions
                Trace.TraceWarning(string.Format("Access rules are not supported on this platform: '{0}' keeps its permissions.", path));
                return;
            }

            //Define the access control rule
            rootSecurity.AddAccessRule(new FileSystemAccessRule(DatabaseHandler.DefaultUser,
                                                                                  FileSystemRights.Write,
                                                                                  InheritanceFlags.None,
                                                                                  PropagationFlags.None,
                                                                                  AccessControlType.Allow));

            // Inherit-only with container inheritance: this rule reaches subdirectories below, not
            // the directory itself and not files.
            rootSecurity.AddAccessRule(new FileSystemAccessRule(DatabaseHandler.DefaultUser,
                                                                  FileSystemRights.Write,
                                                                  InheritanceFlags.ContainerInherit,
                                                                  PropagationFlags.InheritOnly,
                                                                  AccessControlType.Allow));

            //Apply permission to folder
            directoryInfo.SetAccessControl(rootSecurity);


        }

        /// <summary>
        /// Builds the site folder under the IIS base directory and gives four subfolders write
        /// rights; the site folder itself gets no added rules.
        /// </summary>
        public void SetupDirectories(string siteName = null)
        {
            //Getting IIS Root Path for given site
            var rootPath = System.IO.Path.Combine(IISRootPath, siteName ?? DEFAULT_SITE_NAME);

            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }

            //Setup Apps
            SetupDirectory(Path.Combine(rootPath, "Apps"));

            //Setup Downloads
            SetupDirectory(Path.Combine(rootPath, "AppsDownload"));

            SetupDirectory(Path.Combine(rootPath, "Log"));

            //Setup Downloads
            SetupDirectory(Path.Combine(rootPath, "Downloads"));
        }

        public void CreateSite(string siteName = null, string protocol = null, int? port = null)
        {
            var rootPath = System.IO.Path.Combine(IISRootPath, siteName ?? DEFAULT_SITE_NAME);

            // Binds all IP addresses on the port with no host name, e.g. "*:8080:".
            var ipBinding = string.Format(@"*:{0}:", port ?? DEFAULT_SITE_PORT);

            // Path.Combine returns its second argument when that one is rooted, so
            // SetupDirectories works on this same folder; running it before the existence check
            // reapplies folder rights for a site that already exists.
            SetupDirectories(rootPath);

            var myExistingWebsite = GetSite(siteName);
            if (myExistingWebsite != null)
            {
                //Website already exists
                return;
            }

            //adding a new web site with the given name, protocol and port
            //with website path pointing to the site directory under the IIS root

            try
            {
                // The root application is given the pool named after the site, the name
                // CreateAppPool uses for the same siteName.
                var site = iisManager.Sites.Add(siteName ?? DEFAULT_SITE_NAME, protocol ?? DEFAULT_PROTOCOL, ipBinding, rootPath);

                site.Applications[0].ApplicationPoolName = siteName ?? DEFAULT_SITE_NAME;
               
                //commiting changes to iis
                iisManager.CommitChanges();

                // Re-reads the site after committing, waits 3 seconds and stops it, so the site
                // stays stopped until StartSite is called.
                site = GetSite(siteName);

                if (site != null)
                {
                    //Sleeping for 3 seconds
                    System.Threading.Thread.Sleep(3000);

                    //Stopping site
                    site.Stop();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and not rethrown, so the caller carries on as
                // if the site had been created.
                string strerror = ex.Message;

                if (ex.InnerException != null)
                {
                    strerror += "Exception:" + ex.Message + Environment.NewLine + "InnerException:" + ex.InnerException.Message + Environment.NewLine;
                }

                MessageBox.Show(strerror);
            }
        }

        public void AddBinding(string siteName = null, string protocol = null, int? port = null, bool localhost = false)
        {
            var site_path = System.IO.Path.Combine(IISRootPath, siteName ?? DEFAULT_SITE_NAME);

            // With localhost set the host name is added, e.g. "*:8080:localhost"; otherwise the
            // binding matches any host.
            var ipBinding = string.Format(@"*:{0}:{1}", port ?? DEFAULT_SITE_PORT, localhost ? "localhost" : "");

            protocol = protocol ?? DEFAULT_PROTOCOL;

            var myExistingWebsite = GetSite(siteName);

            // Nothing is done when the site does not exist.
            if (myExistingWebsite != null)
            {
                try
                {
                    foreach (var binding in myExistingWebsite.Bindings)
                    {
                        // The add is skipped when a binding with the same protocol, compared
                        // without regard to case, already has the requested port; host names are
                        // not compared.
                        if (protocol.Equals(binding.Protocol, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (GetPort(binding.BindingInformation) == port)
                            {
                                return;
                            }
                        }
                    }

                    myExistingWebsite.Bindings.Add(ipBinding, protocol);

                    iisManager.CommitChanges();
                }
                catch (Exception ex)
                {
                    string strerror = ex.Message;

                    if (ex.InnerException != null)
                    {
                        strerror += "Exception:" + ex.Message + Environment.NewLine + "InnerException:" + ex.InnerException.Message + Environment.NewLine;
                    }

                    MessageBox.Show(strerror);
                }
            }
        }

        /// <summary>
        /// Reads the text between the first and second colon, e.g. "*:8443:" gives 8443; returns 0
        /// for null or a non-numeric port, and the string needs at least one colon.
        /// </summary>
        private int GetPort(string bindingInformation)
        {
            int port = 0;
            if (bindingInformation != null)
            {
               int.TryParse(bindingInformation.Split(':')[1], out port);
            }
            return port;
        }

        public string BackupConfig(string siteName = null)
        {            
            Site mySite = GetSite(siteName);

            // No site of that name means there is nothing to back up, so null is returned.
            if (mySite == null)
            {
                return null;
            }

            var WebConfig = System.IO.Path.Combine(mySite.Applications[0].VirtualDirectories[0].PhysicalPath, "Web.Config");


            return null;
        }
    }
}
