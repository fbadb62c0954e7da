/*
 * Lets a signed-in user edit one application's configuration for one system as a tree of nested
 * details, and store it. The whole tree is kept in session between requests and tagged with a
 * system.application.version key. Page_Load builds the tree on first visit or on a key change. It
 * uses the stored configuration if there is one, else the previous enabled minor version, else the
 * application's defaults. The detail_path query value, a dot-joined chain of list and item names,
 * picks the node shown. Add and Edit append to that path, Back and Save drop one level, and each
 * move redirects to the page itself; only Save writes to storage.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Production;

namespace Weltador.Cloud.SharedWebItems
{
    #region Delegates and event classes

    /// <summary>
    /// Carried by the configuration control's add, edit and delete events: the node acted on, the
    /// detail list name and the item name, which the page uses only for edit and delete.
    /// </summary>
    public class AppConfigurationEventArgs : EventArgs
    {
        public AppConfigurationBase AppConfiguration { get; set; }
        public string DetailListName { get; set; }
        public string ItemName { get; set; }
    }

    #endregion

    public class AppConfigDetail : System.Web.UI.Page
    {
        private App app;
        private string appName;
        private string version;
        private string systemId;
        private string detailPath;

        protected Literal ltrlAppConfig;
        protected AppConfigurationControl AppConfigurationControl1;
        protected Button btnSave;
        protected Button btnBack;
        
        /// <summary>
        /// Session-held tree under edit, so changes made across several redirects build up until
        /// Save serializes it; set to null when leaving from the top level, so the next visit
        /// reloads it.
        /// </summary>
        private AppConfigurationBase TopLevelAppConfiguration {
            get {
                return Session["SESSION_TOP_LEVEL_APP_CONFIGURATION"] as AppConfigurationBase;
            }
            set {
                Session["SESSION_TOP_LEVEL_APP_CONFIGURATION"] = value;
            }
        }
        /// <summary>
        /// Whenever the current key differs from this one, Page_Load rebuilds the tree, so opening
        /// another application or system does not show a stale tree.
        /// </summary>
        private string AppConfigKey {
            get {
                return Session["SESSION_APP_CONFIG_KEY"] as string;
            }
            set {
                Session["SESSION_APP_CONFIG_KEY"] = value;
            }
        }

        /// <summary>
        /// Handlers are attached on every load because each request gets a new page instance with
        /// no subscriptions.
        /// </summary>
        private void SetupConfigEvents()
        {
            AppConfigurationControl1.OnAddDetailConfiguration += AppConfigurationControl1_OnAddDetailConfiguration;
            AppConfigurationControl1.OnEditDetailConfiguration += AppConfigurationControl1_OnEditDetailConfiguration;
            AppConfigurationControl1.OnDeleteDetailConfiguration += AppConfigurationControl1_OnDeleteDetailConfiguration;
        }

        /// <summary>
        /// Gives a URL such as
        /// system_id=S1&amp;app_name=Orders&amp;version=2&amp;detail_path=Parts.A;
        /// Response.Redirect ends the response, so callers do not continue after it.
        /// </summary>
        private void SelfRedirect()
        {
            Response.Redirect(Request.FilePath + String.Format("?system_id={0}&app_name={1}&version={2}&detail_path={3}", 
                    systemId, appName, version, detailPath));
        }

        /// <summary>
        /// Stores the whole session tree, not only the node on screen, inserting a record when none
        /// exists and updating it otherwise. It then logs the change under the session's person
        /// name and moves up one level.
        /// </summary>
        private void Save()
        {
            InstanceAppConfigurationDataSource configurations = new InstanceAppConfigurationDataSource();
            InstanceAppConfiguration configuration = configurations.Get(appName, version, systemId);
            AppConfigurationBase topLevelConfiguration = TopLevelAppConfiguration;

            if (configuration == null)
            {
                configuration = configurations.Insert(appName, version, systemId, topLevelConfiguration.Serialize(), true);
            }
            else
            {
                configuration.configuration = topLevelConfiguration.Serialize();
                configurations.Update(configuration);
            }

            AppManager.UpdateLastUpdateMeta();
            AppManagerBase.Instance.SystemLogger.CreateAppManagementLogEntry(
                LogSource.Management,
                null,
                string.Format("{0} updated configuration of application \"{1}\" (version {2}) for system {3}.",
                    Session["PersonName"], appName, version, systemId));

            StepUpDetailPath();
        }

        /// <summary>
        /// Drops the last list.item pair, so Parts.A.Sub.B (three dots) becomes Parts.A and Parts.A
        /// (one dot) becomes empty; this relies on list and item names holding no dots.
        /// </summary>
        private void StepUpDetailPath()
        {
            if (!string.IsNullOrEmpty(detailPath))
            {
                if (detailPath.Count(c => c == '.') > 1)
                {
                    var path = detailPath.Substring(0, detailPath.LastIndexOf('.'));
                    detailPath = path.Substring(0, path.LastIndexOf('.'));
                }
                else
                {
                    detailPath = "";
                }
                SelfRedirect();
                return;
            }

            // At top-level, just return to the app config page
            TopLevelAppConfiguration = null;
            string url = "AppConfig.aspx?system_id=" + systemId;
            Response.Redirect(url);
        }

        /// <summary>
        /// When AddDetail returns a detail, appending list.newName to the path makes the redirect
        /// open the new item; a null result leaves the page to render as it is.
        /// </summary>
        private void Add(AppConfigurationEventArgs e)
        {
            var detail = e.AppConfiguration.AddDetail(e.DetailListName);
            if (detail != null)
            {
                string path = string.Format("{0}.{1}", e.DetailListName, detail.Name);
                detailPath = string.IsNullOrEmpty(detailPath) ? path : detailPath + "." + path;
                SelfRedirect();
            }
        }

        /// <summary>
        /// For path Parts.A, list Sub and item B, the new path is Parts.A.Sub.B.
        /// </summary>
        private void Edit(AppConfigurationEventArgs e)
        {
            string path = string.Format("{0}.{1}", e.DetailListName, e.ItemName);
            detailPath = string.IsNullOrEmpty(detailPath) ? path : detailPath + "." + path;
            SelfRedirect();
        }

        /// <summary>
        /// Reloads at the same path; nothing here writes to storage, only Save does.
        /// </summary>
        private void Delete(AppConfigurationEventArgs e)
        {
            e.AppConfiguration.DeleteDetail(string.Format("{0}.{1}", e.DetailListName, e.ItemName));
            SelfRedirect();
        }

        #region Event handlers

        void AppConfigurationControl1_OnAddDetailConfiguration(object sender, AppConfigurationEventArgs e)
        {
            Add(e);
        }

        void AppConfigurationControl1_OnEditDetailConfiguration(object sender, AppConfigurationEventArgs e)
        {
            Edit(e);
        }

        void AppConfigurationControl1_OnDeleteDetailConfiguration(object sender, AppConfigurationEventArgs e)
        {
            Delete(e);
        }

        #endregion

        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
            }

            System.Collections.Specialized.NameValueCollection queryParams = System.Web.HttpUtility.ParseQueryString(Request.Url.Query);

            appName = queryParams["app_name"];
            version = queryParams["version"];
            systemId = queryParams["system_id"];
            detailPath = queryParams["detail_path"];

            var configDataSource = new InstanceAppConfigurationDataSource();
            // Only configurations already in storage can be edited here; a system with none for
            // this version goes back to the portal.
            if (string.IsNullOrEmpty(appName) || string.IsNullOrEmpty(version) || string.IsNullOrEmpty(systemId) || 
                configDataSource.Get(appName, version, systemId) == null)
            {
                Response.Redirect("/CustomerPortal.aspx");
            }

            // System S1, app Orders and version 2 give S1.Orders.2.
            var key = string.Format("{0}.{1}.{2}", systemId, appName, version);

            ltrlAppConfig.Text = "Configure " + appName + " " + version;

            // IsPostBack is not used for the "mini-postback" via in AppConfig detail editor. This is because IsPostBack returns false for 
            // postbacks from user controls. Instead we check If we have top level configuration is loaded for system and Application version that
            // the user has been editing. If not a new page has be loaded after a mini-post back to retrieve the top level configuration.
            if ((!IsPostBack && TopLevelAppConfiguration == null) || key != AppConfigKey)
            {
                app = AppManagerBase.Instance.GetApp(appName, version);
                var configuration = configDataSource.Get(appName, version, systemId);
                
                AppConfigurationBase appConfig = app.AppConfiguration;

                // Initialize the config in session.
                if (configuration != null && !string.IsNullOrEmpty(configuration.configuration))
                {
                    appConfig = appConfig.Deserialize(configuration.configuration);
                }
                else
                {
                    // Since the key (systemId + version) is a new for each version upgrade, the session will always be reinitialized
                    // in this case with a new minor version the user has specified with the option to disable or use the lates minor
                    // function definitions.
                    
                    // Copy from latest minor version, if enabled
                    // Matched configuration is found to initialize minor version configuration if present.
                    var with_same_major = configDataSource.GetPrevEnabledMinorVersion(appName, version, systemId);
                    // With no enabled earlier minor version, or one with no stored text, the
                    // application's defaults are used unchanged.
                    appConfig = with_same_major != null && with_same_major.configuration != null ?
                        appConfig.Deserialize(with_same_major.configuration) : appConfig;
                }

                AppConfigurationControl1.AppConfiguration = appConfig;
                TopLevelAppConfiguration = appConfig;
                AppConfigKey = key;
            }
            else
            {
                // Later requests show the node at the path, for example GetDetail("Parts.A"); an
                // empty path shows the top level.
                AppConfigurationBase appConfig = !string.IsNullOrEmpty(detailPath) ?
                    TopLevelAppConfiguration.GetDetail(detailPath) : TopLevelAppConfiguration;
                AppConfigurationControl1.AppConfiguration = appConfig;
            }

            SetupConfigEvents();
        }

        #region Gui events

        protected void btnSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Back moves up without saving; at the top level it discards the session tree.
        /// </summary>
        protected void btnBack_Click(object sender, EventArgs e)
        {
            StepUpDetailPath();
        }

        #endregion

    }
}
