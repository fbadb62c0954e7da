/*
 * Sets up application-wide state on start. It records the assembly version and configured
 * application info for pages to show, points the app manager at its resource and download folders,
 * and starts the resource downloader. It then registers a fallback loader for one assembly and
 * reconciles the download folders. The assembly resolver later relies on the static basePath set
 * here. On every request, URLs under the downlink service's resource routes whose remaining path
 * holds a dot are rewritten onto Downlink.svc with the dots replaced.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Production;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public class Global : System.Web.HttpApplication
    {
        #region Public Constants

        /// <summary>
        /// Character substituted for every '.' in rewritten resource paths.
        /// </summary>
        public const char DOT_REPLACE_CHAR = '+';

        #endregion

        #region Private Members
                
        /// <summary>
        /// Physical site root, set in Application_Start and read by the assembly resolver; it is
        /// null until then.
        /// </summary>
        static private string basePath = null;

        #endregion

        #region Public properties

        /// <summary>
        /// Returns a string containing the version.
        /// </summary>
        public static string Version { get { return version; } }
        private static string version = string.Empty;

        /// <summary>
        /// Returns a string containing the Application Information.
        /// </summary>
        public static string AppliationInfo { get { return applicationInfo; } }
        private static string applicationInfo = string.Empty;

        #endregion

        #region Class methods

        protected void Application_Start(object sender, EventArgs e)
        {
            // Set the web server version
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            version = String.Format("{0}.{1}.{2}", assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build);
            UsageLogUploader.TASVersion = version;

            // Set the Application Information read from config file
            applicationInfo = ConfigurationManager.AppSettings["ApplicationInfo"];

            var identity = WindowsIdentity.GetCurrent();
            Trace.TraceError("Running as: " + identity.Name);

            basePath = Server.MapPath("/");
            Trace.TraceError("MapPath: " + basePath);
            var resourcesLocation = ConfigurationManager.AppSettings["ResourceLocation"];

            // Three cases: an empty setting gives <root>\Apps; a value starting with ".." is
            // resolved against the site root; anything else is used as given.
            AppManager.ResourceLocation = string.IsNullOrEmpty(resourcesLocation) ? Path.Combine(basePath, "Apps"): resourcesLocation.StartsWith("..") ? Path.Combine(basePath, resourcesLocation) : resourcesLocation;
            Trace.TraceInformation("ResourceLocation set to: " + AppManager.ResourceLocation);

            AppManager.ResourceDownloadLocation = Path.Combine(basePath, "AppsDownload");
            Trace.TraceInformation("ResourceDownloadLocation set to: " + AppManager.ResourceDownloadLocation);
            // Initialise runs only after both locations are set.
            AppManager.Initialise();

            AppResourceDownloader.Startup();
            // The handler is attached only after the app manager and downloader have started, so
            // it applies only to loads that fail from this point on.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            Downloads.SetupDownloadDirectories();
        }

        /// <summary>
        /// Answers only requests for msshrtmi, loading local_msshrtmi.dll from
        /// bin\App_LocalResources in the x86 or amd64 folder chosen by pointer size. It detaches
        /// itself before loading, so it answers at most once. Other names return null and fall
        /// through.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("msshrtmi,", StringComparison.OrdinalIgnoreCase))
            {
                var from = Path.Combine(basePath, "bin", "App_LocalResources", IntPtr.Size == 4 ? "x86" : "amd64", "local_msshrtmi.dll");
                Trace.TraceError("Resolving msshrtmi.");
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                return Assembly.LoadFile(from);
            }
            
            return null;
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rewrites resource URLs whose tail contains a dot onto Downlink.svc. The tail becomes
        /// path info with dots replaced by DOT_REPLACE_CHAR, and the query string is kept. For
        /// /Downlink.svc/resources/app/main.js the match is at 0 with length 23, the tail
        /// /app/main.js has a dot, and the path info becomes resources//app/main+js.
        /// </summary>
        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            string currentPath = Request.Path;
            int protocolUrlLength = ("/downlink.svc/resources").Length;
            string queryTo = "resources/";
            // "resources" is tried before "resource" because the shorter route is a prefix of the
            // longer one; the reverse order would leave an "s" at the start of the tail. ToLower
            // makes the match case-insensitive.
            int index = currentPath.ToLower().IndexOf("/downlink.svc/resources");
            if (index < 0)
            {
                index = currentPath.ToLower().IndexOf("/downlink.svc/resource");
                if (index >= 0)
                {
                    protocolUrlLength = ("/downlink.svc/resource").Length;
                    queryTo = "resource/";
                }
                else
                {
                    // Deal with binary resources.
                    index = currentPath.ToLower().IndexOf("/downlink.svc/binaryresource");
                    // If binaryresource is not found either, index stays -1 and the request passes
                    // through unchanged.
                    protocolUrlLength = ("/downlink.svc/binaryresource").Length;
                    queryTo = "binaryresource/";
                }
            }
            // IndexOf('.') > 0 requires a dot after the tail's first character; tails without one
            // are not rewritten.
            if (index >= 0 && currentPath.Substring(index + protocolUrlLength).IndexOf('.') > 0)
                Context.RewritePath("/Downlink.svc", queryTo + currentPath.Substring(index + protocolUrlLength).Replace('.', DOT_REPLACE_CHAR), Request.QueryString.ToString());
        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
        }

        protected void Application_Error(Object sender, EventArgs e)
        {
        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }

        #endregion
    }
}
