/*
 * Lists the app versions and localization resources offered by the cloud connection as checkbox
 * tables, and downloads the ones a signed-in user ticks. Page_Load checks the session, the
 * registered cloud system and the connection, then rebuilds both tables through FetchAppVersions
 * and FetchApplocalizations on every request. Each checkbox carries its item's identity in HTML
 * attributes. After a postback, Download reads those attributes back by walking the whole control
 * tree with GetAllControls. A select-all checkbox posts back, and ToggleCheckAll copies its state
 * to every plain CheckBox on the page. After a successful download the page redirects to itself,
 * so the tables are rebuilt from fresh data.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.BaseResources;
using Weltador.Cloud.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltador.TouchApps.OnPremise.ServerRole.Properties;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    /// <summary>
    /// The control fields at the end of the class are bound to the markup, while all table content
    /// is created in code on each request.
    /// </summary>
    public class AppResourceDownload : System.Web.UI.Page
    {
        /// <summary>
        /// Writes only the text, to the same label SetOkStatus uses, so error and success messages
        /// differ only by their wording.
        /// </summary>
        private void SetErrorStatus(string text)
        {
            LabelRegistrationStatus.Text = text;
        }

        private void SetOkStatus(string text)
        {
            LabelRegistrationStatus.Text = text;
        }

        /// <summary>
        /// Sets every control whose exact runtime type is CheckBox to the sender's state, found by
        /// a post-order walk of the page. This covers the app rows, the localization rows, the
        /// select-all box itself and any other plain CheckBox in the markup. Subclasses of CheckBox
        /// are skipped because the type is compared with ==. The sender must be a CheckBox, since
        /// cb is dereferenced directly.
        /// </summary>
        private void ToggleCheckAll(Control senderControl)
        {
            CheckBox cb = senderControl as CheckBox;
            foreach (Control control in GetAllControls(this.Page))
            {
                if (control.GetType() == typeof(CheckBox))
                {
                    (control as CheckBox).Checked = cb.Checked;
                }
            }
        }

        /// <summary>
        /// Builds two tables into AppVersionsPlaceHolder: a one-cell table holding the select-all
        /// box, then a styled list of app versions, and afterwards appends the localization table.
        /// When the service returns null, the method returns before adding anything to the
        /// placeholder, so neither table appears and localizations are not fetched.
        /// </summary>
        private void FetchAppVersions()
        {
            string error = string.Empty;

            // The error text from the service is not shown here; a null list is the only failure
            // signal acted on.
            List<AppVersion> availableApps = AppResourceDownloader.GetAvailableAppVersions(out error);

            Table appVersionsTable = new Table();
            TableRow headerRow = new TableRow();
            CheckBox cbAll = new CheckBox();
            cbAll.Text = "Select all";
            // AutoPostBack makes a click submit the form at once. The handler is reattached on
            // each build, so the tables must exist on every request for the event to be raised.
            cbAll.CheckedChanged += new EventHandler(this.cbAll_CheckedChanged);
            cbAll.AutoPostBack = true;
            CheckBox cb = new CheckBox();
            
            // With the latest option chosen, the list is cut to one entry per app and major
            // version.
            if (this.rbLatest.Checked && availableApps != null)
            {
                availableApps = GetLatestMajorVersions(availableApps);
            }
            TableCell headerCell = new TableCell();
            
            headerCell.Controls.Add(cbAll);
            headerRow.Cells.Add(headerCell);
            appVersionsTable.Rows.Add(headerRow);

            Table table = new Table();
            TableRow row = new TableRow();
            TableCell cell1 = new TableCell();
            TableCell cell0 = new TableCell();
            TableCell cell2 = new TableCell();
            TableCell cell3 = new TableCell();

            row.Style.Add("letter-spacing", "2px");
            row.Style.Add("text-transform", "uppercase");
            row.Style.Add("text-align", "left");
            row.Style.Add("background", "#a777ad");
            row.Style.Add("font", "bold 11px  arial,verdana,helvetica,sans-serif");

            cell1.Text = "Download";
            cell1.Style.Add("padding", "5px");
            cell1.Style.Add("color", "#ffffff");

            cell0.Text = "App Name";
            cell0.Style.Add("padding", "5px");
            cell0.Style.Add("color", "#ffffff");

            cell2.Text = "Version";
            cell2.Style.Add("padding", "5px");
            cell2.Style.Add("color", "#ffffff");

            cell3.Text = "Installed";
            cell3.Style.Add("padding", "5px");
            cell3.Style.Add("color", "#ffffff");

            row.Cells.Add(cell1);
            row.Cells.Add(cell0);
            row.Cells.Add(cell2);
            row.Cells.Add(cell3);
            table.Rows.Add(row);
            if (availableApps == null)
            {
                return;
            }
            foreach (AppVersion appVersion in availableApps)
            {
                TableRow tableRow = new TableRow();
                TableCell tableCell1 = new TableCell();
                TableCell tableCell0 = new TableCell();
                TableCell tableCell2 = new TableCell();
                cb = new CheckBox();
                // The ID ties the posted checkbox state back to this control when the table is
                // rebuilt on postback. The app_name and version attributes are what Download reads
                // to recreate the AppVersion.
                cb.ID = appVersion.AppName + "_" + appVersion.Version;
                cb.Attributes.Add("app_name", appVersion.AppName);
                cb.Attributes.Add("version", appVersion.Version);
                cb.ViewStateMode = ViewStateMode.Enabled;

                tableCell1.Style.Add("padding", "5px");
                tableCell0.Style.Add("padding", "5px");
                tableCell2.Style.Add("padding", "5px");

                tableCell1.Controls.Add(cb);
                tableCell0.Controls.Add(new LiteralControl(appVersion.AppName));
                tableCell2.Controls.Add(new LiteralControl(appVersion.Version));

                tableRow.Cells.Add(tableCell1);
                tableRow.Cells.Add(tableCell0);
                tableRow.Cells.Add(tableCell2);
                // The Installed cell is added only when the local app manager already holds this
                // exact name and version, so rows for missing apps have three cells instead of
                // four.
                if (AppManagerBase.Instance.GetApp(appVersion.AppName, appVersion.Version) != null)
                {
                    TableCell tableCell3 = new TableCell();
                    tableCell3.Style.Add("padding", "5px");
                    tableCell3.Controls.Add(new LiteralControl("<p style='color: green;'>&#10004;</p>"));
                    tableRow.Cells.Add(tableCell3);
                }
                table.Rows.Add(tableRow);
            }
            AppVersionsPlaceHolder.Controls.Add(appVersionsTable);
            AppVersionsPlaceHolder.Controls.Add(table);
            error = FetchApplocalizations(error);
        }

        /// <summary>
        /// Returns, for each app name in order of first appearance, the highest version within each
        /// major number. Versions are sorted descending as strings, grouped by the text before the
        /// first dot, and the first of each group is kept. Example: 3.0, 2.10, 2.1 and 1.5 sort in
        /// that order and group into 3, 2 and 1, giving 3.0, 2.10 and 1.5. The ordering is textual,
        /// so version parts are not compared by numeric value.
        /// </summary>
        private List<AppVersion> GetLatestMajorVersions(List<AppVersion> apps)
        {
            // Keeps one representative per distinct name; it serves only to visit each name once.
            List<AppVersion> sortedList = apps.GroupBy(b => b.AppName)
                                              .Select(g => g.FirstOrDefault())
                                              .ToList();
            List<AppVersion> returnedVersions = new List<AppVersion>();
            foreach (AppVersion appVersion in sortedList)
            {
                List<AppVersion> versions = apps.Where(version => version.AppName == appVersion.AppName).ToList();
                // GroupBy keeps the order of first occurrence, so each group's first item is its
                // top-sorted version.
                versions = versions.OrderByDescending(b => b.Version).GroupBy(b => b.Version.Split('.')[0]).Select(g => g.FirstOrDefault()).ToList(); ;
                returnedVersions.AddRange(versions);
            }
            return returnedVersions;
        }

        /// <summary>
        /// The incoming error is overwritten; the returned value is the service's error text from
        /// this call.
        /// </summary>
        private string FetchApplocalizations(string error)
        {
            error = string.Empty;

            IEnumerable<AppResourceLocalization> availableAppResourceLocalizations = AppResourceDownloader.GetAvailableAppResourceLocalizations(out error);
            // The restart notice shows only when at least one localization is offered.
            LabelRestartInfo.Visible = availableAppResourceLocalizations != null && availableAppResourceLocalizations.Any();
            // A non-null but empty result still renders a table with only its header row.
            if (availableAppResourceLocalizations != null)
            {
                Table appLocalizationsTable = new Table();
                TableRow headerRow = new TableRow();
                TableCell headerCell0 = new TableCell();
                TableCell headerCell1 = new TableCell();
                TableCell headerCell2 = new TableCell();
                TableCell headerCell3 = new TableCell();

                headerRow.Style.Add("letter-spacing", "2px");
                headerRow.Style.Add("text-transform", "uppercase");
                headerRow.Style.Add("text-align", "left");
                headerRow.Style.Add("background", "#a777ad");
                headerRow.Style.Add("font", "bold 11px  arial,verdana,helvetica,sans-serif");

                headerCell0.Text = "Download";
                headerCell0.Style.Add("padding", "5px");
                headerCell0.Style.Add("color", "#ffffff");

                headerCell1.Text = "App Name";
                headerCell1.Style.Add("padding", "5px");
                headerCell1.Style.Add("color", "#ffffff");

                headerCell2.Text = "Version";
                headerCell2.Style.Add("padding", "5px");
                headerCell2.Style.Add("color", "#ffffff");

                headerCell3.Text = "Culture";
                headerCell3.Style.Add("padding", "5px");
                headerCell3.Style.Add("color", "#ffffff");

                headerRow.Cells.Add(headerCell0);
                headerRow.Cells.Add(headerCell1);
                headerRow.Cells.Add(headerCell2);
                headerRow.Cells.Add(headerCell3);
                appLocalizationsTable.Rows.Add(headerRow);

                foreach (AppResourceLocalization appResourceLocalization in availableAppResourceLocalizations)
                {
                    TableRow tableRow = new TableRow();
                    TableCell tableCell0 = new TableCell();
                    TableCell tableCell1 = new TableCell();
                    TableCell tableCell2 = new TableCell();
                    TableCell tableCell3 = new TableCell();
                    CheckBox checkBox = new CheckBox();
                    // The attributes below carry what Download needs. Culture may be empty,
                    // because Download requires only the other three to be non-empty.
                    checkBox.ID = string.Format("{0}_{1}_{2}", appResourceLocalization.AppName, appResourceLocalization.Version, appResourceLocalization.Culture);
                    checkBox.Attributes.Add("assembly_name", appResourceLocalization.AssemblyName);
                    checkBox.Attributes.Add("assembly_version", appResourceLocalization.AssemblyVersion);
                    checkBox.Attributes.Add("file_name", appResourceLocalization.FileName);
                    checkBox.Attributes.Add("culture", appResourceLocalization.Culture);
                    checkBox.ViewStateMode = ViewStateMode.Enabled;

                    tableCell0.Style.Add("padding", "5px");
                    tableCell1.Style.Add("padding", "5px");
                    tableCell2.Style.Add("padding", "5px");
                    tableCell3.Style.Add("padding", "5px");

                    tableCell0.Controls.Add(checkBox);
                    tableCell1.Controls.Add(new LiteralControl(appResourceLocalization.AppName));
                    tableCell2.Controls.Add(new LiteralControl(appResourceLocalization.Version));
                    tableCell3.Controls.Add(new LiteralControl(appResourceLocalization.Culture));

                    tableRow.Cells.Add(tableCell0);
                    tableRow.Cells.Add(tableCell1);
                    tableRow.Cells.Add(tableCell2);
                    tableRow.Cells.Add(tableCell3);
                    appLocalizationsTable.Rows.Add(tableRow);

                }
                AppLocalizationsPlaceHolder.Controls.Add(appLocalizationsTable);
            }

            return error;
        }

        /// <summary>
        /// Yields lazily in post-order, with every descendant before its parent and the root last.
        /// Example: for a Page containing a Form that contains a Box, the order is Box, Form, Page.
        /// </summary>
        public IEnumerable<Control> GetAllControls(Control root)
        {
            foreach (Control control in root.Controls)
            {
                foreach (Control child in GetAllControls(control))
                    yield return child;
            }
            yield return root;
        }

        /// <summary>
        /// Builds the selection from attributes alone. A checked box with an app_name attribute
        /// becomes an AppVersion. A checked box with non-empty assembly_name, assembly_version and
        /// file_name becomes an AppResourceLocalization. The select-all box has neither and is
        /// ignored.
        /// </summary>
        private void Download()
        {
            string error = string.Empty;

            IEnumerable<Control> allcontrols = GetAllControls(this.Page);

            List<AppVersion> selectedApps = new List<AppVersion>();
            List<AppResourceLocalization> selectedAppResourceLocalizations = new List<AppResourceLocalization>();

            foreach (Control control in allcontrols)
            {
                if (control.GetType() == typeof(CheckBox))
                {
                    CheckBox checkBox = control as CheckBox;
                    string appName = ((CheckBox)control).Attributes["app_name"];
                    string version = ((CheckBox)control).Attributes["version"];
                    // Version may still be null here; only the app name is required.
                    if (appName != null && ((CheckBox)control).Checked)
                    {
                        selectedApps.Add(new AppVersion()
                        {
                            AppName = appName,
                            Version = version
                        });
                    }

                    string assemblyName = checkBox.Attributes["assembly_name"];
                    string assemblyVersion = checkBox.Attributes["assembly_version"];
                    string fileName = checkBox.Attributes["file_name"];
                    string culture = checkBox.Attributes["culture"];
                    if (checkBox.Checked && !string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(assemblyVersion)
                       && !string.IsNullOrEmpty(fileName))
                    {
                        selectedAppResourceLocalizations.Add(
                            new AppResourceLocalization()
                            {
                                AssemblyName = assemblyName,
                                AssemblyVersion = assemblyVersion,
                                FileName = fileName,
                                Culture = culture
                            });
                    }
                }
            }

            // The service is called only when something was chosen. With nothing chosen, the page
            // still logs zero downloads and redirects.
            if ((selectedApps.Count > 0 || selectedAppResourceLocalizations.Count > 0))
            {
                // On failure the dialog is shown and the method returns before logging and
                // redirecting, so the current selection stays on screen.
                if (!AppResourceDownloader.Download(selectedApps, selectedAppResourceLocalizations, out error))
                {
                    ShowDownloadError(error);
                    return;
                }
            }

            // The count covers apps only; selected localizations are not included.
            AppManagerBase.Instance.SystemLogger.CreateConfigurationUpdateLogEntry(LogSource.Server, null,
            string.Format("{0} application(s) downloaded.", selectedApps.Count));

            // Reloading the same URL as a fresh request rebuilds the tables, so the Installed
            // column reflects the download.
            Response.Redirect(Request.RawUrl);
        }

        /// <summary>
        /// Shows the error through a client-side OkDialog call that is registered to run when the
        /// page loads.
        /// </summary>
        private void ShowDownloadError(String error)
        {
            // The message is placed inside a single-quoted script string, so single quotes become
            // double quotes and line breaks are removed. For example, it's becomes it"s.
            String errorStr = error.Replace('\'', '"').Replace(Environment.NewLine, "");
            string stringExecScript = "AppResourceDownload.aspx";
            string stringScriptMethod = String.Format("OkDialog(this, '{0}','{1}','{2}');", 
                Resources.RESOURCE_DOWNLOAD_ERROR_TITLE, 
                errorStr,
                stringExecScript);
            // A second registration with the same type and key in one response is ignored; true
            // wraps the call in script tags.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", stringScriptMethod, true);
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, leaving only a status message
        /// and no tables.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["SessionID"] == null)
            {
                // Response.Redirect with one argument ends the current response, so the cloud
                // checks are never reached without a session.
                Response.Redirect("~/SignIn.aspx");
            }

            if (string.IsNullOrEmpty(AppResourceDownloader.CloudConnectionSystemID))
            {
                this.SetErrorStatus("No system registered for Cloud Connection.");
                return;
            }

            string error = string.Empty;
            // The status call is made only for its error output; any non-empty text stops the
            // page.
            AppResourceDownloader.GetRemoteCloudInstanceStatus(out error);
            if (!string.IsNullOrEmpty(error))
            {
                this.SetErrorStatus(error);
                return;
            }

            // Connects only when not already connected; a connect error stops the page.
            if (!AppResourceDownloader.Connected)
            {
                AppResourceDownloader.ConnectToCloud(out error);
                if (!string.IsNullOrEmpty(error))
                {
                    this.SetErrorStatus(error);
                    return;
                }
            }

            this.SetOkStatus("Connected");
            // This is called on postbacks too, so the dynamic checkboxes exist with the same IDs
            // before event handlers and Download run.
            this.FetchAppVersions();
        }

        private void cbAll_CheckedChanged(object sender, EventArgs e)
        {
            this.ToggleCheckAll(sender as Control);
        }

        /// <summary>
        /// The tables were rebuilt in Page_Load before this handler runs, so the posted checked
        /// states are in place when Download walks the controls.
        /// </summary>
        protected void ButtonDownload_Click(object sender, EventArgs e)
        {
            this.Download();
        }
        /// <summary>
        /// These fields are bound by ID to controls in the page markup; rbLatest, the two
        /// placeholders and the two labels are the ones read or written above.
        /// </summary>
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.Label LabelRegistrationStatus;
        protected System.Web.UI.WebControls.LinkButton LinkButton1;
        protected System.Web.UI.WebControls.RadioButton rbLatest;
        protected System.Web.UI.WebControls.RadioButton rbAll;
        protected System.Web.UI.WebControls.PlaceHolder AppVersionsPlaceHolder;
        protected System.Web.UI.WebControls.CheckBox CheckBoxShowLocalizations;
        protected System.Web.UI.WebControls.PlaceHolder AppLocalizationsPlaceHolder;
        protected System.Web.UI.WebControls.Label LabelRestartInfo;
        protected System.Web.UI.WebControls.Button ButtonDownload;
    }
}
