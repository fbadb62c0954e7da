/*
 * Drives a four-page installer wizard that sets up a SQL Server database and an IIS site, with
 * page headers sized almost to nothing in the designer so that only Back and Next move between
 * pages. Properties wrap the form controls, trimming input and dropping trailing slashes from
 * URLs. On Shown, SetDefaultData fills the defaults. Next on the database page calls Connect,
 * which creates dbHandler and, through Connected and LoadData, loads the stored service order,
 * service instance and transaction order into the fields. Edit handlers copy changes into those
 * loaded objects and set change flags. Install then runs InstallDatabase and, only if it succeeds,
 * InstallWebApplication, writing progress to the log box and to Trace.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Web.Administration;
using Weltador.Cloud.ObjectModel;
using Weltador.Fnd.AccessProvider;
using Weltador.Fnd.AccessProvider.PLSQL;
using Weltador.Cloud.Utils;
using System.Diagnostics;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace TouchAppsServerInstaller
{
    public partial class Main : Form
    {
        /// <summary>
        /// Application server user name that SetDefaultData writes into WeltadorUser as its last
        /// step, so it replaces the literal assigned a few lines earlier in that method.
        /// </summary>
        private const string DEFAULT_WELTADOR_USER = "IFSMOBILITY";

        /// <summary>
        /// Created by Connect on each connection attempt and null until then. LoadData and
        /// InstallDatabase call it directly, so the database page's Next must succeed before
        /// Install can work. Its DatabaseName is set only once the database is known to exist or
        /// has been created.
        /// </summary>
        private DatabaseHandler    dbHandler        = null;
        /// <summary>
        /// Loaded by LoadData from an existing database, or built and inserted by InstallDatabase.
        /// Its ServiceOrderID links the service instance and transaction order created after it.
        /// </summary>
        private ServiceOrder       serviceOrder     = null;
        /// <summary>
        /// Stored instance from LoadData, edited in place by the field handlers. When it is null,
        /// InstallDatabase creates a new one that carries a certificate.
        /// </summary>
        private ServiceInstance    serviceInstance  = null;
        /// <summary>
        /// When it is non-null a transaction order already exists, and InstallDatabase leaves it
        /// alone.
        /// </summary>
        private TransactionOrder   transactionOrder = null;
        /// <summary>
        /// Created in SetDefaultData when the form is shown, and used both there and in
        /// InstallWebApplication to query and change IIS.
        /// </summary>
        private IISHandler         iisHandler       = null;

        /// <summary>
        /// Set by the field handlers when the user's input differs from the loaded service
        /// instance. InstallDatabase writes the instance back only when this is true.
        /// </summary>
        private bool serviceInstanceDataChanged  = false;
        /// <summary>
        /// Same rule as above, for the customer ID and name of the loaded service order.
        /// </summary>
        private bool serviceOrderChanged  = false;


        /// <summary>
        /// Becomes true only after a successful Install. On the log page it keeps Install disabled
        /// and makes the close button the default.
        /// </summary>
        private bool installationCompleted = false;

        /// <summary>
        /// Getters here and below trim surrounding spaces, so the boxes may hold padded input. The
        /// password getters trim too, so leading or trailing spaces never become part of a
        /// password.
        /// </summary>
        public string SqlServerInstance
        {
            get { return textBoxSqlserverInstance.Text.Trim(); }
            set { textBoxSqlserverInstance.Text = value; }
        }

        public string DatabaseName
        {
            get { return textBoxDatabase.Text.Trim(); }
            set { textBoxDatabase.Text = value; }
        }

        /// <summary>
        /// Reads the Integrated radio button. User/Pwd is its counterpart in the same panel, so
        /// false means SQL user and password authentication.
        /// </summary>
        public bool DeployIntegrated
        {
            get { return radioButtonDeployIntegrated.Checked; }
        }

        /// <summary>
        /// Returns true in every case; no control backs it.
        /// </summary>
        public bool DeployDatabase
        {
            get { return true; }
        }

        public string DeployUserName
        {
            get { return textBoxDeployUserID.Text.Trim(); }
            set { textBoxDeployUserID.Text = value; }
        }

        public string DeployPassword
        {
            get { return textBoxDeployPassword.Text.Trim(); }
            set { textBoxDeployPassword.Text = value; }
        }

        public string ApplicationName
        {
            get { return textBoxSiteName.Text.Trim(); }
            set { textBoxSiteName.Text = value; }
        }

        public string WebSiteURL
        {
            get { return textBoxWebSiteURL.Text.Trim().TrimEnd(new char[] { ' ', '/' }); }
            set { textBoxWebSiteURL.Text = value; }
        }

        public string LoopbackURL
        {
            get { return textBoxLoopbackURL.Text.Trim().TrimEnd(new char[] { ' ', '/' }); }
            set { textBoxLoopbackURL.Text = value; }
        }

        public string ExternalURL
        {
            get { return textBoxExternalURL.Text.Trim().TrimEnd(new char[] { ' ', '/' }); }
            set { textBoxExternalURL.Text = value; }
        }

        public string CustomerID
        {
            get { return textBoxID.Text.Trim(); }
            set { textBoxID.Text = value; }
        }

        public string CustomerName
        {
            get { return textBoxName.Text.Trim(); }
            set { textBoxName.Text = value; }
        }

        public string SystemID
        {
            get { return textBoxSystemID.Text.Trim(); }
            set { textBoxSystemID.Text = value; }
        }

        public string InstallationID
        {
            get { return textBoxInstallationID.Text.Trim(); }
            set { textBoxInstallationID.Text = value; }
        }

        public string ApplicationServerURL
        {
            get { return textBoxApplicationServerURL.Text.Trim().TrimEnd(new char[] { ' ', '/' }); }
            set { textBoxApplicationServerURL.Text = value; }
        }

        /// <summary>
        /// Null when nothing is selected. The setter matches by item, so the string must equal one
        /// of the enum names that Main_Load adds.
        /// </summary>
        public string ApplicationsVersion
        {
            get { return comboBoxApplicationsVersion.SelectedItem == null ? null : comboBoxApplicationsVersion.SelectedItem.ToString(); }
            set { comboBoxApplicationsVersion.SelectedItem = value; }
        }

        /// <summary>
        /// Index into the designer's list: 0 is Prod, 1 is Test, and -1 means nothing is selected.
        /// </summary>
        public int InstallationType
        {
            get { return comboBoxInstallationType.SelectedIndex; }
            set { comboBoxInstallationType.SelectedIndex = value; }
        }

        /// <summary>
        /// The setter trims as well, so a padded value loaded from the database is shown trimmed.
        /// </summary>
        public string WeltadorUser
        {
            get { return textBoxWELTADORUser.Text.Trim(); }
            set { textBoxWELTADORUser.Text = value.Trim(); }
        }

        public string WeltadorPassword
        {
            get { return textBoxWELTADORPassword.Text.Trim(); }
            set { textBoxWELTADORPassword.Text = value; }
        }

        public bool UploadUsageLog
        {
            get { return this.chkUploadUsageLog.Checked; }
            set { this.chkUploadUsageLog.Checked = value; }
        }

        public bool RuntimeIntegrated
        {
            get { return radioButtonRuntimeIntegrated.Checked; }
        }

        public string RuntimeUserName
        {
            get { return textBoxRuntimeUserID.Text.Trim(); }
            set { textBoxRuntimeUserID.Text = value; }
        }

        public string RuntimePassword
        {
            get { return textBoxRuntimePassword.Text.Trim(); }
            set { textBoxRuntimePassword.Text = value; }
        }

        public string ApplicationInfo
        {
            get { return textBoxApplicationInfo.Text.Trim(); }
            set { textBoxApplicationInfo.Text = value; }
        }

        /// <summary>
        /// Chooses between dialogs and log-only behaviour. The error reporting in LoadData, the
        /// retry prompt for the app pool and the default version choice in SetDefaultData all
        /// depend on it.
        /// </summary>
        public bool Interactive { get; set; }

        /// <summary>
        /// True only after Connect has created a handler and that handler reports a connection.
        /// </summary>
        public bool DeployConnected
        {
            get { return dbHandler != null && dbHandler.Connected; }
        }

        public Main()
        {
            InitializeComponent();
            // This greeting lasts only until installation starts, because Install and
            // InstallDatabase both clear the log box.
            textBoxLog.AppendText("Please press Install to start the installation process");
        }

        /// <summary>
        /// Joins the lower-cased host name and the machine's domain as host.domain, unless the host
        /// name already contains the domain. Example: host SRV1 in domain corp.local gives
        /// srv1.corp.local. An empty domain is contained in any string, so in that case the bare
        /// host name is returned.
        /// </summary>
        public static string GetFQDN()
        {
            string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
            if (domainName == "(none)") domainName = ""; // Linux (Mono) reports a host without a domain as "(none)"
            string hostName = System.Net.Dns.GetHostName().ToLower();
            string fqdn = "";
            if (!hostName.Contains(domainName))
                fqdn = hostName + "." + domainName;
            else
                fqdn = hostName;
            return fqdn;
        }

        /// <summary>
        /// Sets every wizard field to a default and returns the error text from reading the deploy
        /// package configuration in the working directory. Main_Shown closes the form when that
        /// text is non-empty. If an IIS site with the default application name exists, its stored
        /// URLs and info are reused, with localhost replaced by this machine's FQDN in the site and
        /// external URLs.
        /// </summary>
        public string SetDefaultData()
        {
            iisHandler = new IISHandler();

            string error;
            // The configuration is read before any field is set. Its error is returned only at the
            // end, so the defaults are filled even when reading fails.
            WebDeployPackageHandler.ReadConfiguration(System.Environment.CurrentDirectory, out error);

            // Set defaults
            textBoxSqlserverInstance.Text = @"localhost\SQLEXPRESS";
            textBoxDatabase.Text = "cloudadmin";
            textBoxSiteName.Text = "WELTADOR Touch Apps Server";
            CustomerID = "WELTADOR Customer ID";
            CustomerName = "Name";

            // Main_Load has already filled the version list from the same enum, so when nothing is
            // selected the last enum value can be selected by name.
            if (Interactive)
            {
                Array versions = Enum.GetValues(typeof(ApplicationVersion));
                ApplicationsVersion = ApplicationsVersion ?? ((ApplicationVersion)versions.GetValue(versions.Length - 1)).ToString();
            }
            InstallationType = 0; // Prod
            WeltadorUser = "IFSTOUCHAPPS";

            if (iisHandler.SiteExists(ApplicationName))
            {
                WebSiteURL = iisHandler.GetAppConfigValue("BaseUrl", ApplicationName);
                if (WebSiteURL.Contains("localhost"))
                    WebSiteURL = WebSiteURL.Replace("localhost",GetFQDN());
                LoopbackURL = iisHandler.GetAppConfigValue("LoopbackUrl", ApplicationName);
                if (string.IsNullOrWhiteSpace(LoopbackURL))
                    LoopbackURL = "http://localhost:8080";
                ExternalURL = iisHandler.GetAppConfigValue("ExternalUrl", ApplicationName);
                // An empty stored external URL falls back to the site URL. That is why the
                // localhost replacement below runs after this step.
                if (string.IsNullOrWhiteSpace(ExternalURL))
                    ExternalURL = WebSiteURL;
                if (ExternalURL.Contains("localhost"))
                    ExternalURL = ExternalURL.Replace("localhost", GetFQDN());

                ApplicationInfo = iisHandler.GetAppConfigValue("ApplicationInfo", ApplicationName);
            }
            else
            {
                // No existing site: both public URLs use port 8080 on this machine's FQDN, while
                // the loopback URL stays on localhost.
                WebSiteURL = String.Format("http://{0}:8080",GetFQDN());
                LoopbackURL = "http://localhost:8080";
                ExternalURL=String.Format("http://{0}:8080",GetFQDN());
            }
            // Keeps a server URL that is already in the box and fills the local default only when
            // the box is empty.
            ApplicationServerURL = string.IsNullOrEmpty(ApplicationServerURL) ? "http://localhost:58080" : ApplicationServerURL;

            SystemID = System.Environment.MachineName.ToLower();
            // Derived from the type that was just set to 0, so it is always PROD here. LoadData
            // may later replace both with stored values.
            InstallationID = InstallationType == 0 ? "PROD" : "TEST";
            WeltadorUser = Main.DEFAULT_WELTADOR_USER;
            return error;
        }

        /// <summary>
        /// When the named database exists, loads its service order, usage-log flag, service
        /// instance and transaction order, and copies their values into the fields. A missing
        /// database leaves the loaded objects unchanged and the fields at their defaults. Any
        /// exception goes to a dialog or to the log, depending on Interactive.
        /// </summary>
        private void LoadData()
        {
            bool? uploadUsageLog = null;
            try
            {
                Cursor = Cursors.WaitCursor;

                if (dbHandler.DatabaseExists(DatabaseName))
                {
                    // The handler's database name is set before the Get calls below, because those
                    // calls take no name argument.
                    dbHandler.DatabaseName = DatabaseName;
                    Trace.TraceInformation(String.Format("Existing Database: '{0}'.", DatabaseName));

                    serviceOrder = dbHandler.GetServiceOrder();
                    if (serviceOrder != null)
                    {
                        Trace.TraceInformation(String.Format("Fetching existing Service Order."));
                        CustomerID = serviceOrder.CustomerID;
                        CustomerName = serviceOrder.CustomerName;
                    }

                    uploadUsageLog = dbHandler.HasUsageLogUpload();

                    serviceInstance = dbHandler.GetServiceInstance();
                    if (serviceInstance != null)
                    {
                        Trace.TraceInformation(String.Format("Fetching existing Service Instance."));
                        string weltadorPassword = string.Empty;
                        try
                        {
                            // An empty stored password is passed through unchanged; otherwise it
                            // is decrypted with the server certificate. A failed decryption leaves
                            // the field empty instead of stopping the load.
                            weltadorPassword = string.IsNullOrEmpty(serviceInstance.WeltadorPassword) ? serviceInstance.WeltadorPassword : EncryptionUtils.DecryptStringWithTASCert(serviceInstance.WeltadorPassword);
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError("Couldn't decrypt weltador password: " + ex.Message);
                        }

                        // Some of these assignments raise TextChanged or SelectedIndexChanged, but
                        // those handlers compare against the instance just loaded, so no change
                        // flag gets set.
                        SystemID = serviceInstance.SystemID;
                        InstallationID = serviceInstance.InstallationID;
                        ApplicationsVersion = serviceInstance.ApplicationsVersion;
                        InstallationType = serviceInstance.InstallationType;
                        ApplicationServerURL = serviceInstance.ApplicationServerURL;
                        WeltadorUser = serviceInstance.WeltadorUser;
                        WeltadorPassword = weltadorPassword;
                    }

                    transactionOrder = dbHandler.GetTransactionOrder();
                }
            }
            catch (Exception ex)
            {
                if (Interactive)
                {
                    MessageBox.Show(ex.Message, Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    AddLogText(ex.Message);
                }
            }
            finally
            {
                // Runs even after an error. A missing stored flag (null) ticks the box, so upload
                // is on by default; a stored value is shown as it is.
                UploadUsageLog = !uploadUsageLog.HasValue || uploadUsageLog.Value;
                CursorDefault();
            }
        }

        private void SetStatus(string status, Color color)
        {
            toolStripStatusLabelValue.ForeColor = color;
            toolStripStatusLabelValue.Text = status;
        }

        /// <summary>
        /// Stores only the deploy authentication choice in the user settings; it is called after a
        /// successful install.
        /// </summary>
        private void SaveSettings()
        {
			Properties.Settings.Default.DeployIntegrated = this.DeployIntegrated;
            Properties.Settings.Default.Save();
		}

        /// <summary>
        /// Runs the whole installation on the calling thread: the database first, then the IIS site
        /// only if the database step returned true. Success marks the wizard complete and turns
        /// Cancel into Close. Failure logs the abort and enables Install again so the user can
        /// retry. Returns the combined result.
        /// </summary>
        public bool Install()
        {
            WaitCursor();

            textBoxLog.Clear();

            AddLogText(Properties.Resources.LOG_DIVIDER);
            SetStatus(Properties.Resources.INSTALLATION_STARTING, Color.Black);

            AddLogText(String.Format(Properties.Resources.INSTALLATION_USER, WindowsIdentity.GetCurrent().Name));
            AddLogText(String.Format(Properties.Resources.INSTALLATION_SERVER, Environment.MachineName));
            AddLogText(Properties.Resources.LOG_DIVIDER);

            bool ret = InstallDatabase();
            if (ret)
            {
                ret = InstallWebApplication();
            }

            if (ret)
            {
                AddLogText(Properties.Resources.LOG_DIVIDER);
                AddLogText(Properties.Resources.INSTALLATION_COMPLETED);
                SetStatus(Properties.Resources.INSTALLATION_COMPLETED, Color.Green);
                installationCompleted = true;

                AcceptButton = buttonCancel;
                buttonCancel.Text = "&Close";
                SaveSettings();
            }
            else
            {
                AddLogText(Properties.Resources.LOG_DIVIDER);
                AddLogText(Properties.Resources.INSTALLATION_ABORTED);
                SetStatus(Properties.Resources.INSTALLATION_ABORTED, Color.Red);
                buttonInstall.Enabled = true;
            }

            CursorDefault();
            return ret;
        }

        /// <summary>
        /// Writes the full name and code base of every assembly loaded in the current domain to
        /// Trace, between divider lines.
        /// </summary>
        private static void TraceAssemblyInfo()
        {
            Trace.TraceInformation("--------------------------------------------");
            Trace.TraceInformation("--- Assembly Information ---");
            Trace.TraceInformation("--------------------------------------------");
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                Trace.TraceInformation(assembly.FullName + ", CodeBase: " + assembly.CodeBase);
            }
            Trace.TraceInformation("--------------------------------------------");
        }

        private void CursorDefault()
        {
            Cursor = Cursors.Default;
        }

        private void WaitCursor()
        {
            Cursor = Cursors.WaitCursor;
        }

        // Adds a text message to the log
        private void AddLogText(string text)
        {
            // Each message gets its own line in the log box and is also written to Trace as
            // information.
            textBoxLog.AppendText(text + Environment.NewLine);
            Trace.TraceInformation(text);
        }

        private string ValidateURLs()
        {
            string error = null;
            int httpsPort, loopbackPort;
            string httpsProtocol, loopbackProtocol;
            GetPortAndProtocolFromURL(out httpsPort, out httpsProtocol, this.WebSiteURL);
            GetPortAndProtocolFromURL(out loopbackPort, out loopbackProtocol, this.LoopbackURL);
            if(httpsPort == loopbackPort && httpsProtocol != loopbackProtocol)
            {
                error = "The same port can't be used for both http and https.";
            }

            return error;
        }

        // Installs the web application 
        private bool InstallWebApplication()
        {
            // Either updates an existing IIS site of the application name, or creates a new app
            // pool and site. It then deploys the package and starts both. An existing site and its
            // app pool must be stopped before directories and bindings change. If the pool won't
            // stop, the method gives up and asks for a manual stop. Any exception is logged and
            // returns false.
            SetStatus(Properties.Resources.INSTALLING_WEB_APPLICATION, Color.Black);
            AddLogText(Properties.Resources.LOG_DIVIDER);
            AddLogText(Properties.Resources.INSTALLING_WEB_APPLICATION);
            AddLogText(Properties.Resources.LOG_DIVIDER);

            try
            {
                string siteName = this.ApplicationName;
                int webSitePort, loopbackPort;
                string webSiteProtocol, loopbackProtocol;
                // IIS bindings are built from the ports and protocols of the site and loopback
                // URLs, not from the full URLs.
                GetPortAndProtocolFromURL(out webSitePort, out webSiteProtocol, this.WebSiteURL);
                GetPortAndProtocolFromURL(out loopbackPort, out loopbackProtocol, this.LoopbackURL);

                if (iisHandler.SiteExists(siteName))
                {
                    string baseUrl = iisHandler.GetAppConfigValue("BaseUrl", siteName);
                    AddLogText(String.Format("Stopping IIS Site: '{0}'.", siteName));
                    if (iisHandler.StopSite(siteName) != ObjectState.Stopped)
                    {
                        AddLogText(String.Format("Could not stop: '{0}'.", siteName));
                        return false;
                    }
                    else
                    {
                        AddLogText(String.Format("Site: '{0}' Stopped.", siteName));
                    }

                    AddLogText(String.Format("Stopping IIS Applicaion Pool: '{0}'.", siteName));
                    // Polling budget in seconds: t1 is the limit and t is the time waited so far.
                    int t1 = 60;
                    int t = 0;
                    int dt = 10; // Wait 'dt' seconds between each poll
                    bool retry = false;
                    ObjectState state = iisHandler.StopApplicationPool(siteName);
                    // Non-interactive runs always wait. Interactive runs wait only if the user
                    // picks Retry; otherwise the check below fails at once.
                    if (state != ObjectState.Stopped)
                    {
                        if (Interactive)
                        {
                            if (MessageBox.Show(String.Format(Properties.Resources.ERROR_APP_POOL_NOT_STOPPED, siteName), Properties.Resources.TITLE, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
                                retry = true;
                        }
                        else
                        {
                            retry = true;
                        }

                        if (retry)
                        {
                            // Wait a little bit and check state
                            while (state != ObjectState.Stopped && t <= t1)
                            {
                                // The loop checks again after each 10-second sleep while t is at
                                // most 60, so it polls up to seven times. t reaches 70 before the
                                // loop ends, and the last log line reads 70/60.
                                t = t + dt;
                                AddLogText(String.Format("Waiting {0}/{1} seconds for the Application Pool to stop.", t, t1));
                                Thread.Sleep(dt * 1000);
                                state = iisHandler.GetApplicationPool(siteName).State;
                            }
                        }
                    }


                    if (state != ObjectState.Stopped)
                    {
                        AddLogText(String.Format("Could not stop the Applicaion Pool: '{0}'.", siteName));
                        AddLogText(String.Format("Please stop the Applicaion Pool: '{0}' manually and restart the installer.", siteName));
                        buttonInstall.Enabled = false;
                        return false;
                    }
                    else
                    {
                        AddLogText(String.Format("Application Pool: '{0}' Stopped.", siteName));
                    }

                    // Directories and both bindings are set up while the site and pool are
                    // stopped. The loopback binding passes true only when its URL contains
                    // localhost, ignoring case.
                    iisHandler.SetupDirectories(siteName);
                    iisHandler.AddBinding(siteName, webSiteProtocol, webSitePort, false);
                    iisHandler.AddBinding(siteName, loopbackProtocol, loopbackPort, this.LoopbackURL.ToLowerInvariant().Contains("localhost"));
                }
                else
                {
                    AddLogText(String.Format("Creating IIS Application Pool: '{0}'.", siteName));
                    iisHandler.CreateAppPool(siteName);
                    AddLogText(String.Format("Creating IIS Site: '{0}'.", siteName));
                    // A new site is created with the protocol and port of the site URL, so only
                    // the loopback URL needs an extra binding.
                    iisHandler.CreateSite(siteName, webSiteProtocol, webSitePort);
                    iisHandler.AddBinding(siteName, loopbackProtocol, loopbackPort, this.LoopbackURL.ToLowerInvariant().Contains("localhost"));
                }

                //////////////////////////////////////////////////////////////
                // Actual depoyment
                //////////////////////////////////////////////////////////////
                bool overwrite = true;
                CommandScriptResult ret;
                AddLogText("Deploying");

                // Save configuration in webdeploy package
                WebDeployPackageHandler.IntegratedSecurity = this.RuntimeIntegrated;
                WebDeployPackageHandler.UserID = this.RuntimeUserName;
                WebDeployPackageHandler.Password = this.RuntimePassword;
                WebDeployPackageHandler.ApplicationName = siteName;
                WebDeployPackageHandler.ApplicationInfo = ApplicationInfo;
                WebDeployPackageHandler.WebSiteURL = this.WebSiteURL;
                WebDeployPackageHandler.ExternalURL = this.ExternalURL;
                WebDeployPackageHandler.LoopbackURL = this.LoopbackURL;
                WebDeployPackageHandler.ServerInstance = this.SqlServerInstance;
                WebDeployPackageHandler.DatabaseName = this.DatabaseName;
                WebDeployPackageHandler.HttpsEndpoint = webSiteProtocol == "https";
                WebDeployPackageHandler.HttpEndpoint = webSiteProtocol == "https" && loopbackProtocol == "http";
                // The values set above are saved into the package configuration before Deploy
                // installs the package into the site with overwrite set.
                WebDeployPackageHandler.SaveConfiguration() ;
                ret = WebDeployPackageHandler.Deploy(overwrite, siteName);

                AddLogText(ret.StandardOutput);
                AddLogText(Properties.Resources.LOG_DIVIDER);
                // A deploy counts as failed on a non-zero exit code or on any standard error text,
                // even with exit code 0. In that case the site and pool stay stopped.
                if (ret.ExitCode != 0 || !string.IsNullOrEmpty(ret.StandardError))
                {
                    AddLogText("Web Deployment Error.");
                    AddLogText(Properties.Resources.LOG_DIVIDER);
                    AddLogText(ret.StandardError);
                    return false;
                }
                else
                {
                    // Start Application Pool and Site
                    AddLogText(String.Format("Starting IIS Application Pool: '{0}'.", siteName));
                    // Start results are logged only when the pool or site reports as started; any
                    // other state does not fail the install.
                    if (iisHandler.StartApplicationPool(siteName) == ObjectState.Started)
                    {
                        AddLogText(String.Format("Application Pool: '{0}' Started.", siteName));
                    }
                    AddLogText(String.Format("Starting IIS Site: '{0}'.", siteName));
                    if (iisHandler.StartSite(siteName) == ObjectState.Started)
                    {
                        AddLogText(String.Format("Site: '{0}' Started.", siteName));
                    }
                }
            }
            catch (Exception ex)
            {
                // When there is an inner exception, the outer message is followed by labelled
                // outer and inner messages, so the outer message appears twice.
                string err = ex.Message;
                if (ex.InnerException != null)
                {
                    err += "Exception:" + ex.Message + System.Environment.NewLine + "InnerException:" + ex.InnerException.Message + System.Environment.NewLine;
                }

                AddLogText(err);
                return false;
            }

            return true;
        }

        private void GetPortAndProtocolFromURL(out int port, out string protocol, string URL)
        {
            URL = URL.ToLowerInvariant().Trim();

            int portStart = URL.LastIndexOf(':');
            protocol = URL.IndexOf(':') < 0 ? "http" : URL.Substring(0, URL.IndexOf(':'));

            // If endpoint is http: or https: then we don't have a port
            if (portStart < 6)
                port = protocol == "http" ? 80 : 443;
            else if (!int.TryParse(URL.Substring(portStart + 1), out port))
                port = 8080;
        }

        // Creates a SQL server login
        private void CreateLogin()
        {
            // With integrated runtime security the handler's default user is used, and
            // RuntimePassword is passed as entered. An existing login is only reported, so its
            // password is not changed.
            string userName = RuntimeIntegrated ? DatabaseHandler.DefaultUser : RuntimeUserName;

            if (dbHandler.LoginExists(userName))
            {
                AddLogText(string.Format("Found Existing Login: '{0}'.", userName));
            }
            else
            {
                AddLogText(string.Format("Adding Login: '{0}'.", userName));
                dbHandler.CreateLogin(userName, RuntimePassword);
            }
        }

        // Creates a SQL Server user in the database
        private void CreateUser()
        {
            // Chooses the user the same way as CreateLogin. It needs the database to exist, which
            // is why InstallDatabase calls it after database and schema setup.
            string userName = RuntimeIntegrated ? DatabaseHandler.DefaultUser : RuntimeUserName;

            if (dbHandler.UserExists(userName, DatabaseName))
            {
                AddLogText(string.Format("Found Existing User: '{0}'.", userName));
            }
            else
            {
                AddLogText(string.Format("Creating User: '{0}'.", userName));
                dbHandler.CreateUser(userName, DatabaseName);
            }
        }

        // Installs the database
        private bool InstallDatabase()
        {
            // Builds or upgrades the database in a fixed order: runtime login, database, schema,
            // usage-log flag, database user, role and grants, then service order, service instance
            // and transaction order. Each step checks what exists and creates only what is
            // missing, so running it on an existing database upgrades it. The first exception
            // stops the sequence, is logged and returns false; steps already done stay done.
            textBoxLog.Text = "";

            WaitCursor();

            AddLogText(Properties.Resources.LOG_DIVIDER);
            AddLogText(Properties.Resources.INSTALLING_DATABASE);
            SetStatus(Properties.Resources.INSTALLING_DATABASE, Color.Black);
            AddLogText(Properties.Resources.LOG_DIVIDER);

            try
            {

                // The login is server-level, so it can be created before the database exists.
                if (checkBoxCreateRuntimeUser.Checked)
                    CreateLogin();

                if (dbHandler.DatabaseExists(DatabaseName))
                {
                    AddLogText(String.Format("Found Existing Database: '{0}'.", DatabaseName));
                }
                else
                {
                    AddLogText(String.Format("Creating Database: '{0}'.", DatabaseName));
                    dbHandler.CreateDatabase(DatabaseName);
                }

                bool? hasUploadUsageLog = null;
                // An existing schema is upgraded in place; otherwise all database objects are
                // deployed fresh.
                if (dbHandler.SchemaDeployed(DatabaseName))
                {
                    AddLogText("Found Existing Schema.");
                    AddLogText("Upgrading Database.");

                    dbHandler.UpgradeDatabase(DatabaseName);
                    AddLogText("Upgrade completed.");
                }
                else
                {
                    AddLogText(String.Format("Creating Database Objects.", DatabaseName));
                    dbHandler.DeployDatabase(DatabaseName);
                }

                // The handler is pointed at the database before the usage-log calls below, which
                // take no name. A newly created database was never set by LoadData.
                dbHandler.DatabaseName = DatabaseName;
                hasUploadUsageLog = dbHandler.HasUsageLogUpload();
                // Brings the stored flag in line with the check box. It inserts the flag when
                // upload is wanted and no true flag is stored, and deletes it when upload is off
                // and a true flag is stored. Otherwise nothing changes.
                if(UploadUsageLog)
                {
                    if(!hasUploadUsageLog.HasValue || !hasUploadUsageLog.Value)
                    {
                        dbHandler.InsertUsageLogUpload();
                        AddLogText("Usage Log will be uploaded to the Cloud");
                    }
                }
                else
                {
                    if(hasUploadUsageLog.HasValue && hasUploadUsageLog.Value)
                    {
                        dbHandler.DeleteUsageLogUpload();
                        AddLogText("Usage Log will not be uploaded to the Cloud");
                    }
                }

                if (checkBoxCreateRuntimeUser.Checked)
                    CreateUser();

                // The role is created only if it is missing, but its grants are refreshed on every
                // run. After that it is granted to the runtime user if needed.
                if (dbHandler.RoleExists("itas", DatabaseName))
                {
                    AddLogText(String.Format("Found existing Database Role '{0}'.", "itas"));
                }
                else
                {
                    AddLogText(String.Format("Creating Database Role '{0}'.", "itas"));
                    dbHandler.CreateRole("itas", DatabaseName);
                }

                AddLogText(String.Format("Updating Role Grants for Role '{0}'.", "itas"));
                dbHandler.CreateRoleGrants("itas", DatabaseName);

                // The role goes to the same user chosen for the login, even when Create Runtime
                // User is cleared.
                string userName = RuntimeIntegrated ? DatabaseHandler.DefaultUser : RuntimeUserName;

                if (dbHandler.RoleGranted("itas", userName, DatabaseName))
                {
                    AddLogText(String.Format("Role '{0}' is granted to '{1}'.", "itas", userName));
                }
                else
                {
                    AddLogText(String.Format("Granting Role '{0}' to '{1}'.", "itas", userName));
                    dbHandler.GrantRole("itas", userName, DatabaseName);
                }

				// A loaded order is written back only if the customer fields were edited. When no
				// order was loaded, a new one is built from the fields.
				if (this.serviceOrder != null)
                {
                    AddLogText(String.Format("Found Existing Service Order."));
                    if (serviceOrderChanged)
                    {
                        AddLogText("Updating Service Order");
                        this.dbHandler.UpdateServiceOrder(this.serviceOrder, DatabaseName);
                    }
                }
                else
                {
                    AddLogText(String.Format("Creating Service Order."));
                    serviceOrder = new ServiceOrder
                    {
                        CustomerID = this.CustomerID,
                        CustomerName = this.CustomerName,
                    };
                    // Passed by ref. The ServiceOrderID of this same variable is then used for the
                    // instance and the transaction order, so the order must be inserted first.
                    dbHandler.InsertServiceOrder(ref serviceOrder, DatabaseName);
                }

                if (this.serviceInstance != null)
                {
                    AddLogText(String.Format("Found Existing Service Instance."));
                    if (serviceInstanceDataChanged)
                    {
                        AddLogText(String.Format("Updating Service Instance."));

                        // Empty user or password fields keep the stored values, and a new password
                        // is encrypted with the server certificate before the update. The field
                        // handlers have already changed the instance's other fields.
                        if (!String.IsNullOrEmpty(this.WeltadorUser))
                        {
                            serviceInstance.WeltadorUser = this.WeltadorUser;
                        }

                        if (!String.IsNullOrEmpty(this.WeltadorPassword))
                        {
                            serviceInstance.WeltadorPassword = EncryptionUtils.EncryptStringWithTASCert(this.WeltadorPassword);
                        }

                        this.dbHandler.UpdateServiceInstance(this.serviceInstance);
                    }
                }
                else
                {
                    AddLogText(String.Format("Creating Service Instance."));

                    string localizedErrorMessage = null;
                    // Certificate bytes to be stored with the new instance under the key container
                    // name below. Any error message stops the method before the instance is
                    // inserted.
                    byte[] cert = CertificateHandler.GetCertificate("CN=WELTADOR TouchApps Server Certificate", "WELTADOR_TOUCHAPPS_SERVER", out localizedErrorMessage);
                    if (!String.IsNullOrEmpty(localizedErrorMessage))
                    {
                        AddLogText(localizedErrorMessage);
                        return false;
                    }

                    // ServiceOrderID comes from the order inserted or loaded above. An empty
                    // password is stored as null and a non-empty one is encrypted.
                    this.serviceInstance = new ServiceInstance
                    {
                        ServiceOrderID = this.serviceOrder.ServiceOrderID,
                        SystemID = this.SystemID,
                        InstallationID = this.InstallationID,
                        ApplicationsVersion = this.ApplicationsVersion,
                        InstallationType = this.InstallationType,
                        Certificate = cert,
                        KeyContainerName = "WELTADOR_TOUCHAPPS_SERVER",
                        ApplicationServerURL = this.ApplicationServerURL,
                        WeltadorUser = this.WeltadorUser,
                        WeltadorPassword = String.IsNullOrEmpty(this.WeltadorPassword) ? null : EncryptionUtils.EncryptStringWithTASCert(this.WeltadorPassword),
                    };

                    dbHandler.InsertServiceInstance(this.serviceInstance, DatabaseName);
                }

                if (transactionOrder != null)
                {
                    AddLogText(String.Format("Found Existing Transaction Order."));
                }
                else
                {
                    AddLogText(String.Format("Creating Transaction Order."));

                    // Truncate current time to 10 ms
                    DateTime now = DateTime.Now;
                    // Integer division drops the last millisecond digit, so 12:00:00.987 becomes
                    // 12:00:00.980.
                    int msRounded = now.Millisecond / 10;
                    now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, msRounded * 10);

                    // A new order starts now with 10000000 units ordered and remaining, and
                    // expires 42 years later.
                    this.transactionOrder = new TransactionOrder
                    {
                        ServiceOrderID = this.serviceOrder.ServiceOrderID,
                        OrderedQuatnity = 10000000,
                        RemainingQuantity = 10000000,
                        StartDate = now,
                        ExpireDate = now.AddYears(42)
                    };

                    this.dbHandler.InsertTransactionOrder(this.transactionOrder);
                }

                return true;
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                if (ex.InnerException != null)
                {
                    // Reports up to two levels of inner exceptions.
                    err += "Exception:" + ex.Message + System.Environment.NewLine + "InnerException:" + ex.InnerException.Message + System.Environment.NewLine;
                    if (ex.InnerException.InnerException != null)
                    {
                        err += "InnerException:" + ex.InnerException.InnerException.Message + System.Environment.NewLine;
                    }
                }
                AddLogText(err);
                return false;
            }
        }

        /// <summary>
        /// Runs after Main_Load has filled the version list. A non-empty error from reading the
        /// package configuration closes the form.
        /// </summary>
        private void Main_Shown(object sender, EventArgs e)
        {
            string err = SetDefaultData();
            if (!string.IsNullOrEmpty(err))
            {
                MessageBox.Show(err + "\r\n" + "\r\n" + "Try changing the working directory.", Text);
                this.Close();
            }
        }

        /// <summary>
        /// Sets Back, Next, Install and the Enter-key default for the selected page. Back is off
        /// only on the first page and Next only on the log page. Install can be used only on the
        /// log page, and only before a successful install.
        /// </summary>
        private void updateButtonStates()
        {
            if (tabControl1.SelectedTab == tabDatabase)
            {
                buttonBack.Enabled = false;
                buttonNext.Enabled = true;
                AcceptButton = buttonNext;
                buttonInstall.Enabled = false;
            }
            else if (tabControl1.SelectedTab == tabCustomer)
            {
                buttonBack.Enabled = true;
                buttonNext.Enabled = true;
                AcceptButton = buttonNext;
                buttonInstall.Enabled = false;
            }
            else if (tabControl1.SelectedTab == tabIIS)
            {
                buttonBack.Enabled = true;
                buttonNext.Enabled = true;
                AcceptButton = buttonNext;
                buttonInstall.Enabled = false;
            }
            else if(tabControl1.SelectedTab == tabLog)
            {
                buttonBack.Enabled = true;
                buttonNext.Enabled = false;
                buttonInstall.Enabled = !installationCompleted;
                AcceptButton = installationCompleted ? buttonCancel : buttonInstall;
            }
        }

        /// <summary>
        /// Steps one page back; on the first page nothing happens.
        /// </summary>
        private void buttonBack_Click(object sender, EventArgs e)
        {
            if(tabControl1.SelectedTab == tabLog)
            {
                tabControl1.SelectedTab = tabIIS;
                updateButtonStates();
            }
            else if (tabControl1.SelectedTab == tabIIS)
            {
                tabControl1.SelectedTab = tabCustomer;
                updateButtonStates();
            }
            else if (tabControl1.SelectedTab == tabCustomer)
            {
                tabControl1.SelectedTab = tabDatabase;
                updateButtonStates();
            }
        }

        /// <summary>
        /// Leaving the database page needs Connect to succeed (a null message), which also loads
        /// any stored data. Leaving the IIS page needs ValidateURLs to pass. The customer page
        /// moves on without checks. On an error a dialog is shown and the wizard stays on the
        /// current page.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if(tabControl1.SelectedTab == tabDatabase)
            {
                string error = Connect();
                if(error == null)
                {   
                    UpdateUIState();
                    tabControl1.SelectedTab = tabCustomer;
                    updateButtonStates();
                }
                else
                {
                    MessageBox.Show(error, Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (tabControl1.SelectedTab == tabCustomer)
            {
                tabControl1.SelectedTab = tabIIS;
                updateButtonStates();
            }
            else if (tabControl1.SelectedTab == tabIIS)
            {
                string error = ValidateURLs();
                if(error == null)
                {
                    tabControl1.SelectedTab = tabLog;
                    updateButtonStates();
                }
                else
                {
                    MessageBox.Show(error, Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }

        /// <summary>
        /// Jumps to the log page and runs Install synchronously. Install is disabled first so a
        /// second click can't start another run.
        /// </summary>
        private void buttonInstall_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabLog;
            
            updateButtonStates();
            buttonCancel.Text = "&Cancel";

            buttonInstall.Enabled = false;

            Install();
        }

        private string GetTextBoxText(object sender)
        {
            // Null for any sender that isn't a text box.
            return (sender is TextBox) ? ((TextBox)sender).Text : null;
        }

        /// <summary>
        /// This handler and the similar ones below act only once a service instance has been
        /// loaded. Each copies the new value into the instance and sets serviceInstanceDataChanged
        /// when the value differs. Some listen to KeyUp, so only typing triggers them, not values
        /// set in code.
        /// </summary>
        private void textBoxSystemID_KeyUp(object sender, KeyEventArgs e)
        {
            string text = GetTextBoxText(sender);
            if (this.serviceInstance != null && this.serviceInstance.SystemID != text)
            {
                serviceInstanceDataChanged = true;
                this.serviceInstance.SystemID = text;
            }
        }

        private void textBoxInstallationID_TextChanged(object sender, EventArgs e)
        {
            string text = GetTextBoxText(sender);
            if (this.serviceInstance != null && this.serviceInstance.InstallationID != text)
            {
                serviceInstanceDataChanged = true;
                this.serviceInstance.InstallationID = text;
            }
        }

        private void textBoxApplicationServerURL_TextChanged(object sender, EventArgs e)
        {
            string text = GetTextBoxText(sender);
            if (this.serviceInstance != null && this.serviceInstance.ApplicationServerURL != text)
            {
                serviceInstanceDataChanged = true;
                this.serviceInstance.ApplicationServerURL = text;
            }
        }

        private void textBoxWELTADORUser_KeyUp(object sender, KeyEventArgs e)
        {
            string text = GetTextBoxText(sender);
            if (this.serviceInstance != null && this.serviceInstance.WeltadorUser != text)
            {
                serviceInstanceDataChanged = true;
                this.serviceInstance.WeltadorUser = text;
            }
        }

        private void textBoxWELTADORPassword_KeyUp(object sender, KeyEventArgs e)
        {
            string text = GetTextBoxText(sender);
            // The plain text is stored here. InstallDatabase encrypts WeltadorPassword from the
            // field before saving.
            if (this.serviceInstance != null && this.serviceInstance.WeltadorPassword != text)
            {
                serviceInstanceDataChanged = true;
                this.serviceInstance.WeltadorPassword = text;
            }
        }

        /// <summary>
        /// The user, password and Test Connection controls for the application server are visible
        /// only when the selected version is APPS9 or APPS10; a null selection hides them.
        /// </summary>
        private void UpdateUserFieldsVisibilty()
        {
            string version = ApplicationsVersion;
            string[] oldVersions = new string[] { "APPS9", "APPS10" };
            bool show = oldVersions.Contains(version);
            labelWELTADORUser.Visible = textBoxWELTADORUser.Visible = labelWELTADORPassword.Visible = textBoxWELTADORPassword.Visible = this.buttonConnectApplicationServer.Visible = show;
        }

        /// <summary>
        /// Also refreshes which user fields are visible, so the version list controls the layout of
        /// the customer page.
        /// </summary>
        private void comboBoxApplicationsVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            string newValue = ((ComboBox)sender).SelectedItem.ToString();
            if (this.serviceInstance != null && this.serviceInstance.ApplicationsVersion != newValue)
            {
                serviceInstanceDataChanged = true;
                this.serviceInstance.ApplicationsVersion = newValue;
            }
            UpdateUserFieldsVisibilty();
        }

        private void comboBoxInstallationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            int newValue = ((ComboBox)sender).SelectedIndex;
            if (this.serviceInstance != null && this.serviceInstance.InstallationType != newValue)
            {
                serviceInstanceDataChanged = true;
                this.serviceInstance.InstallationType = newValue;
            }
        }

        /// <summary>
        /// Once a service instance has been loaded, customer ID and name edits flow into the loaded
        /// service order and set serviceOrderChanged.
        /// </summary>
        private void textBoxID_TextChanged(object sender, EventArgs e)
        {
            string text = GetTextBoxText(sender);
            if (this.serviceInstance != null && this.serviceOrder.CustomerID != text)
            {
                this.serviceOrderChanged = true;
                this.serviceOrder.CustomerID = text;
            }
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            string text = GetTextBoxText(sender);
            if (this.serviceInstance != null && serviceOrder.CustomerName != text)
            {
                this.serviceOrderChanged = true;
                this.serviceOrder.CustomerName = text;
            }
        }

        /// <summary>
        /// Fills the version list from the ApplicationVersion enum before Shown sets the defaults,
        /// so the names set by SetDefaultData and LoadData can be selected.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            foreach (ApplicationVersion value in Enum.GetValues(typeof(ApplicationVersion)))
            {
                comboBoxApplicationsVersion.Items.Add(value.ToString());
            }

            UpdateUIState();
        }

        private void checkBoxDeployDatabase_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUIState();
        }

        /// <summary>
        /// Recomputes enabled states from the current input. The deploy user and password boxes are
        /// enabled only for SQL authentication, and the deploy test button needs integrated mode or
        /// both values. The customer controls stay enabled because b is always true. The runtime
        /// test button needs a user and a password even when integrated is selected.
        /// </summary>
        private void UpdateUIState()
        {
            bool b = true;
            textBoxDeployPassword.Enabled = !DeployIntegrated;
            textBoxDeployUserID.Enabled = !DeployIntegrated;

            textBoxID.Enabled = b;
            textBoxName.Enabled = b;
            textBoxSystemID.Enabled = b;
            textBoxInstallationID.Enabled = b;
            textBoxApplicationServerURL.Enabled = b;
            comboBoxApplicationsVersion.Enabled = b;
            comboBoxInstallationType.Enabled = b;

            buttonDeployConnect.Enabled = DeployIntegrated || (!String.IsNullOrEmpty(DeployUserName) && !String.IsNullOrEmpty(DeployPassword));

            // Runtime
            b = true;
            textBoxRuntimeUserID.Enabled = b && !RuntimeIntegrated;
            textBoxRuntimePassword.Enabled = b && !RuntimeIntegrated;
            buttonTestRuntimeConnection.Enabled = b && (!String.IsNullOrEmpty(RuntimeUserName) && !String.IsNullOrEmpty(RuntimePassword));
        }

        private void radioButtonDeployIntegrated_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUIState();
        }

        private void buttonDeployConnect_Click(object sender, EventArgs e)
        {
            Connect();
            UpdateUIState();
        }

        /// <summary>
        /// Creates a new handler and connects with integrated or SQL authentication, as chosen. On
        /// success Connected loads the stored data; on failure the status turns red, and an
        /// exception's message becomes the error. Any message is logged and returned. Null means
        /// success, which buttonNext_Click relies on.
        /// </summary>
        public string Connect()
        {
            string localizedErrorMessage = null;
            dbHandler = new DatabaseHandler();
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (DeployIntegrated)
                {
                    if (dbHandler.Connect(out localizedErrorMessage, SqlServerInstance))
                    {
                        Connected();
                    }
                    else
                    {
                        SetStatus("Couldn't Connect.", Color.Red);
                    }
                }
                else
                {
                    if (dbHandler.Connect(out localizedErrorMessage, DeployUserName, DeployPassword, SqlServerInstance))
                    {
                        Connected();
                    }
                    else
                    {
                        SetStatus("Couldn't Connect.", Color.Red);
                    }
                }
            }
            catch (Exception ex)
            {
                localizedErrorMessage = ex.Message + (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : "");
                SetStatus("Couldn't Connect.", Color.Red);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
            if (localizedErrorMessage != null) AddLogText(localizedErrorMessage);
            return localizedErrorMessage;
        }

        // Do what is needed when a connection has been made
        private void Connected()
        {
            // Shows the green status, then loads stored data through LoadData and refreshes the
            // enabled states.
            dbHandler.DatabaseExists(DatabaseName);
            SetStatus("Connected.", Color.Green);

            LoadData();

            UpdateUIState();
        }

        /// <summary>
        /// Tests the runtime credentials with a separate handler that is not kept. It always uses
        /// the user and password, never integrated security.
        /// </summary>
        private void TestRuntimeConnection()
        {
            string error = null;
            DatabaseHandler dbh = new DatabaseHandler();
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (dbh.Connect(out error, RuntimeUserName, RuntimePassword, SqlServerInstance))
                {
                    SetStatus("Runtime User Connection validated.", Color.Green);
                }
                else
                {
                    MessageBox.Show(error, Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : ""), Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void Disconnect()
        {
            if (dbHandler != null)
            {
                dbHandler = null;
            }
        }

        private void textBoxDeployPassword_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateUIState();
        }

        private void textBoxDeployUserID_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateUIState();
        }

        private void radioButtonRuntimeIntegrated_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUIState();
        }

        private void textBoxRuntimeUserID_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateUIState();
        }

        private void textBoxRuntimePassword_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateUIState();
        }

        private void buttonTestRuntimeConnection_Click(object sender, EventArgs e)
        {
            TestRuntimeConnection();
        }

        private void buttonConnectApplicationServer_Click(object sender, EventArgs e)
        {
            ConnectApplicationServer();
        }

        public static bool PingApplicationServer(string applicationServerUrl, out string error)
        {
            error = string.Empty;
            string pingUrl = string.Empty;
            ApplicationServerUtils.PingApplicationServer(applicationServerUrl, out error);
            // Success means the utility left no error text.
            bool isSuccess = string.IsNullOrEmpty(error);
            return isSuccess;
        }

        /// <summary>
        /// Logs on to the application server with the entered user and password, and runs a select
        /// on the current user's FND_USER row. If the command runs without an exception a dialog
        /// says Connected; otherwise the error and inner error are shown.
        /// </summary>
        private void ConnectApplicationServer()
        {
            string error = null;

            // Try connect to the Application Server
            string command = "SELECT * FROM &AO.FND_USER WHERE IDENTITY = &AO.Fnd_Session_API.Get_Fnd_User()";
            try
            {
                this.Cursor = Cursors.WaitCursor;
                FndConnection connection = new FndConnection(this.ApplicationServerURL, this.WeltadorUser, WeltadorPassword);
                connection.CatchExceptions = false;
                connection.InteractiveMode = false;
                connection.Locale = Thread.CurrentThread.CurrentCulture.ToString();
                FndPLSQLSelectCommand cmd = new FndPLSQLSelectCommand(connection, command);

                cmd.ExecuteReader("FND_USER");
                MessageBox.Show("Connected.", Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                error = ex.Message + (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : "");
                MessageBox.Show(error, Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void buttonPingApplicationServer_Click(object sender, EventArgs e)
        {
            // Pings the server URL from the customer page and shows either availability or the
            // error text.
            this.Cursor = Cursors.WaitCursor;
            string error;
            PingApplicationServer(this.ApplicationServerURL, out error);
            if (String.IsNullOrEmpty(error))
            {
                MessageBox.Show("Application Server Available.", Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(error, Properties.Resources.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.Cursor = Cursors.Default;
        }
    }
}
