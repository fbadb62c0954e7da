/*
 * Keeps one folder per system under the application's Downloads directory and renders the contents
 * as an HTML download list. Static methods create, rename and delete a system's folder.
 * SetupDownloadDirectories brings the whole tree in line with the admin database at startup. Each
 * of these catches and traces its own errors, so callers never see them. On page load, every
 * subfolder becomes a section that lists its Android, Windows and iOS files by extension. iOS
 * entries get an itms-services link to a plist, which is written next to the .ipa from a per-app
 * template or a built-in one.
 */
using Weltador.Cloud.Base;
using Weltador.TouchApps.OnPremise.ServerRole.Properties;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public class Downloads : Page
    {


        /// <summary>
        /// Relative folder name used both for the physical path under the app base directory and
        /// for the URL paths in generated links, so the two must stay in step.
        /// </summary>
        private const string DOWLOADS_DIR = "Downloads";
        /// <summary>
        /// Extensions are compared exactly and case-sensitively against Path.GetExtension, so a
        /// file named App.APK is not listed.
        /// </summary>
        private static readonly string[] ANDROID_APPS_EXTS = { ".apk" };
        private static readonly string[] WINDOWS_APPS_EXTS = { ".exe", ".zip" };
        private static readonly string[] IOS_APPS_EXTS = { ".ipa" };

        /// <summary>
        /// Server-side element whose InnerHtml receives every rendered section.
        /// </summary>
        protected HtmlGenericControl downloadsList;

        /// <summary>
        /// Built anew on every access from the AppDomain base directory. Nothing checks that it
        /// exists, so enumerating a missing folder throws, and each caller's catch handles it.
        /// </summary>
        private static DirectoryInfo DownloadsDirectory
        {
            get { return new DirectoryInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DOWLOADS_DIR)); }
        }

        /// <summary>
        /// Creates the folder for a new system ID if it is absent. An existing folder is left as it
        /// is, and any failure is only traced.
        /// </summary>
        public static void SystemAdded(string systemID)
        {
            try
            {
                string dirToCreate = System.IO.Path.Combine(DownloadsDirectory.FullName, systemID);
                System.Diagnostics.Trace.TraceInformation(String.Format("Adding Downloads Directory: '{0}'", dirToCreate));

                if (!Directory.Exists(dirToCreate))
                {
                    Directory.CreateDirectory(dirToCreate);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Downloads.SystemAdded: " + ex.Message);
            }
        }

        /// <summary>
        /// Moves the old system's folder, with its files, to the new ID. A missing source is a
        /// silent no-op. If the target already exists, MoveTo throws, the error is only traced and
        /// the old folder stays in place.
        /// </summary>
        public static void SystemRenamed(string fromSystemID, string toSystemID)
        {
            try
            {
                DirectoryInfo fromDirectory = new DirectoryInfo(System.IO.Path.Combine(DownloadsDirectory.FullName, fromSystemID));
                if (!fromDirectory.Exists)
                {
                    return;
                }

                string renameDirTo = System.IO.Path.Combine(DownloadsDirectory.FullName, toSystemID);
                System.Diagnostics.Trace.TraceInformation(String.Format("Renaming Downloads Directory from: '{0}', to: '{1}'", fromDirectory.FullName, renameDirTo));

                fromDirectory.MoveTo(renameDirTo);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Downloads.SystemRenamed: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes the folder recursively, including any apps placed in it; a missing folder is
        /// ignored.
        /// </summary>
        public static void SystemRemoved(string systemID)
        {
            try
            {
                string dirToDelete = System.IO.Path.Combine(DownloadsDirectory.FullName, systemID);
                System.Diagnostics.Trace.TraceInformation(String.Format("Removing Downloads Directory: '{0}'", dirToDelete));
                if (!Directory.Exists(dirToDelete))
                {
                    return;
                }

                Directory.Delete(dirToDelete, true);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Downloads.SystemRemoved: " + ex.Message);
            }
        }

        /// <summary>
        /// First deletes every subfolder whose name the data source's Get returns null for, then
        /// creates one folder for each instance's cloud_installation_id. One try wraps both passes,
        /// so an error stops the remaining work; for example, a missing Downloads root aborts
        /// before any folder is created.
        /// </summary>
        public static void SetupDownloadDirectories()
        {
            try
            {
                System.Diagnostics.Trace.TraceInformation(string.Format("SetupDownloadDirectories"));
                var datasource = new Weltador.Cloud.AdminDb.ServiceInstanceDataSource();
                foreach(var env in DownloadsDirectory.EnumerateDirectories())
                {
                    var systemID = env.Name;
                    var currentSystem = datasource.Get(systemID);
                    if (currentSystem == null)
                    {
                        // The recursive delete also removes any files already placed in the
                        // orphaned folder.
                        env.Delete(true);
                    }
                }

                foreach (Weltador.Cloud.AdminDb.ServiceInstance system in datasource.Select())
                {
                    string dirToCreate = System.IO.Path.Combine(DownloadsDirectory.FullName, system.cloud_installation_id);

                    if (!Directory.Exists(dirToCreate))
                    {
                        Directory.CreateDirectory(dirToCreate);
                    }                    
                }
                
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Downloads.SetupDownloadDirectories: " + ex.Message);
            }

        }

        #region Private Methods

        /// <summary>
        /// Titles are HTML-encoded; h5 marks a file-type section and h4 (below) a system folder.
        /// </summary>
        private string RenderExtensionHeader(string title)
        {
            return string.Format("<h5>{0}</h5>", HttpUtility.HtmlEncode(title));
        }

        private string RenderDirectoryHeader(string title)
        {
            return string.Format("<h4>{0}</h4>", HttpUtility.HtmlEncode(title));
        }

        /// <summary>
        /// Returns an empty string when no file in the folder matches, which is how
        /// RenderDirectoryContent detects an empty folder. Otherwise it returns an h5 header and a
        /// ul with one link per file.
        /// </summary>
        private string RenderFileType(DirectoryInfo directory, string type, string[] extensions)
        {
            string content = string.Empty;

            var filesToRender = directory.EnumerateFiles().Where(s => extensions.Any(ext => ext == System.IO.Path.GetExtension(s.FullName)));
            if (filesToRender.Count() > 0)
            {
                content += RenderExtensionHeader(type);
                content += "<ul>";

                foreach (var file in filesToRender)
                {
                    
                    // Each iOS package gets an itms-services link pointing at a manifest rather
                    // than at the file itself. The package is left out entirely if that manifest
                    // cannot be written.
                    if (".ipa".Equals(System.IO.Path.GetExtension(file.FullName)))
                    {
                        // Takes the name up to the first ".ipa", e.g. "App.ipa" gives "App".
                        string ipaFileNameWithoutExt = file.Name.Substring(0, file.Name.IndexOf(".ipa"));
                        string applicationHostAddress = ConfigurationManager.AppSettings["ExternalUrl"];
                        // The absolute host for the manifest comes from ExternalUrl, falling back
                        // to BaseUrl when that setting is empty or absent.
                        applicationHostAddress = !String.IsNullOrEmpty(applicationHostAddress) ? applicationHostAddress : ConfigurationManager.AppSettings["BaseUrl"];

                        if (GeneratePlistFile(directory.Name, ipaFileNameWithoutExt, applicationHostAddress))
                        {
                            string manifestHref = string.Format("itms-services://?action=download-manifest&url={0}/{1}.plist",
                                System.IO.Path.Combine(applicationHostAddress, DOWLOADS_DIR, directory.Name).Replace("\\", "/"),
                                ipaFileNameWithoutExt);
                            content += string.Format("<li><a href=\"{0}\">{1}</a></li>",
                            HttpUtility.HtmlAttributeEncode(manifestHref),
                            HttpUtility.HtmlEncode(ipaFileNameWithoutExt));
                        }

                    }
                    else
                    {
                        content += string.Format("<li><a href=\"{0}\">{1}</a></li>",
                            HttpUtility.HtmlAttributeEncode(System.IO.Path.Combine(DOWLOADS_DIR, directory.Name, file.Name)),
                            HttpUtility.HtmlEncode(file.Name));
                    }
                }                

                content += "</ul>";
            }

            return content;
        }

        /// <summary>
        /// Builds &lt;name&gt;.plist in the system's download folder from
        /// &lt;name&gt;.template.plist when that file exists, otherwise from the PLIST_TEMPLATE
        /// resource, filling in absolute URLs for the .ipa and two icons under images. Returns true
        /// once the plist is in place. The listed file-system and security errors are traced and
        /// return false; anything else is rethrown to the page.
        /// </summary>
        private bool GeneratePlistFile(string directory, string ipaFileName, string webUrl) 
        {
            try
            {
                // Server.MapPath turns the virtual Downloads path into the physical folder that
                // the download list was enumerated from.
                string outputPlistPath = String.Format("{0}.plist", Server.MapPath(System.IO.Path.Combine(DOWLOADS_DIR, directory, ipaFileName)));
                string templatePlistPath = String.Format("{0}.template.plist", Server.MapPath(System.IO.Path.Combine(DOWLOADS_DIR, directory, ipaFileName)));
                string fileContent = null;

                if (File.Exists(templatePlistPath))
                {
                    fileContent = File.ReadAllText(templatePlistPath);
                }
                else
                {
                    fileContent = Resources.PLIST_TEMPLATE;
                }

                fileContent = fileContent.Replace("[IPA_URL]", String.Format("{0}/{1}.ipa", System.IO.Path.Combine(webUrl, DOWLOADS_DIR, directory).Replace("\\", "/"), ipaFileName));
                fileContent = fileContent.Replace("[DISPLAY_IMAGE]", String.Format("{0}/ios_57x57.png", System.IO.Path.Combine(webUrl, "images").Replace("\\", "/")));
                fileContent = fileContent.Replace("[FULL_SIZE_IMAGE]", String.Format("{0}/ios_512x512.png", System.IO.Path.Combine(webUrl, "images").Replace("\\", "/")));

                
                // Without a per-app template, an existing plist is never rewritten, so a later
                // change to ExternalUrl or BaseUrl does not reach it.
                if (!File.Exists(outputPlistPath) || (File.Exists(templatePlistPath) && fileContent != File.ReadAllText(outputPlistPath)))
                {
                    // Recreate the plist file if it doesn't exist, OR, if a local template file exists and its result differs from the current plist file
                    File.WriteAllText(outputPlistPath, fileContent);
                }

                return true;
            }
            catch (Exception e)
            {
                if (e is FileNotFoundException
                    || e is IOException || e is ArgumentNullException
                    || e is PathTooLongException || e is UnauthorizedAccessException
                    || e is SecurityException)
                {
                    System.Diagnostics.Trace.TraceError(String.Format("Couldn't create plist file for iOS app: '{0}'. Error: '{1}'.", ipaFileName, e.Message));
                    return false;
                }
                // The rethrow keeps the original stack and lands in Page_Load's catch.
                throw;
            }
        }
        

        /// <summary>
        /// Sections appear in a fixed order: Android, Windows, iOS. When all three are empty, the
        /// folder shows a "No items available." paragraph under its header.
        /// </summary>
        private string RenderDirectoryContent(DirectoryInfo directory)
        {
            string content = string.Empty;

            content += RenderDirectoryHeader(directory.Name);

            var renderResult = RenderFileType(directory, "Android Apps", ANDROID_APPS_EXTS) +
                RenderFileType(directory, "Windows Apps", WINDOWS_APPS_EXTS) +
                RenderFileType(directory, "iOS Apps", IOS_APPS_EXTS);

            content += string.IsNullOrEmpty(renderResult) ? "<p>No items available.<p>" : renderResult;

            return content;
        }
        
        /// <summary>
        /// Appends one section per subfolder, separated by a rule, in the order the file system
        /// enumerates the folders.
        /// </summary>
        private void RenderListContent()
        {
            foreach (var directory in DownloadsDirectory.EnumerateDirectories())
            {
                downloadsList.InnerHtml += RenderDirectoryContent(directory) + "<hr style=\"margin-right: 2%\"/><br>";
            }
        }

        #endregion

        #region Public event methods

        /// <summary>
        /// Any exception escaping rendering replaces the whole list, including sections already
        /// appended, with the encoded error message.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                RenderListContent();
            }
            catch (Exception ex)
            {
                downloadsList.InnerHtml = "Error:" + System.Environment.NewLine + HttpUtility.HtmlEncode(ex.Message);
            }
        }

        #endregion

    }

}
