/*
 * Builds an admin page for one service instance, chosen by the system_id query value. On every
 * request it rebuilds three areas: the login-block settings with a table of blocked users, a table
 * of the apps the admin has allowed with their per-app actions, and the device-approval panel. The
 * controls are rebuilt on each postback as well, so their handlers (enable or disable an app,
 * mandatory two-factor, role script download, meta validate or deploy, unblock, save) can fire.
 * Most handlers write to the data sources and then redirect to the same URL, so the next GET
 * rebuilds the page from stored state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.BaseResources;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Production;
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.Utils;
using Weltador.TouchApps.OnPremise.ServerRole.Properties;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    /// <summary>
    /// Page code-behind. Page_Load must run GetAvailableApps and RenderAuthenticationBlockInfo on
    /// every request, postbacks included, because the handlers wired there only fire for controls
    /// that exist again by the time postback events are raised.
    /// </summary>
    public class AppConfig : Page
    {
        /// <summary>
        /// While this stays false, the "Generate PO Script" header cell and the per-row PO buttons
        /// are left out of the apps table.
        /// </summary>
        private bool enablePOGrant = false;
        /// <summary>
        /// Raw system_id query value, set at the start of Page_Load. setDeviceApproval, the
        /// device-register link and GridViewInstanceAppApprovalConfiguration_RowCommand read it.
        /// GetAvailableApps has a parameter with the same name, which hides this field inside that
        /// method.
        /// </summary>
        private string SystemId;

        /// <summary>
        /// Protected fields bound by name to the controls declared in the page markup; ASP.NET
        /// assigns them before Page_Load.
        /// </summary>
        protected Label lblConfigureSystem;
        protected Label tmp;
        protected Literal FailureText;
        protected CheckBox DeviceApprovalCheckBox;
        protected Panel PanelInstanceAppApprovalConfiguration;
        protected HyperLink deviceRegisterLink;
        protected GridView GridViewInstanceAppApprovalConfiguration;
        protected Panel PanelAuthenticationBlockInfo;
        protected CheckBox cbAuthenticationBlockEnabled;
        protected TextBox tbAuthenticationBlockThreshold;
        protected CustomValidator validatorAuthBlockThreshold;
        protected TextBox tbAuthenticationBlockDuration;
        protected CustomValidator validatorAuthBlockDuration;
        protected Button btnUpdateAuthBlockSettings;
        protected Panel PanelBlockedUsersTable;
        protected LinkButton lbUnblockAll;
        protected PlaceHolder AuthenticationBlockPlaceholder;
        protected ObjectDataSource InstanceAppApprovalConfiguration;
        protected ObjectDataSource ServiceInstanceConfiguration;
        protected PlaceHolder AppPlaceHolder;
        protected ScriptManager ScriptManager;

        /// <summary>
        /// Builds the apps table into AppPlaceHolder. It loads the instance's app configurations,
        /// keeps those with admin_enabled, sorts them, and writes one row per configuration whose
        /// app AppManager can resolve. Each dynamic control carries app_name, version and, for
        /// checkboxes, an option attribute. The handlers read these attributes back instead of
        /// relying on control IDs.
        /// </summary>
        protected void GetAvailableApps(string SystemId)
        {
            var appManager = AppManager.Instance;
            var availableAppConfigurations = new InstanceAppConfigurationDataSource().SelectForSystemId(SystemId);
            
            Table table = new Table();

            // Table headers
            TableRow tableRow = new TableRow();
            // Header styling is inline because this table is created in code and not in the
            // markup.
            tableRow.Style.Add("letter-spacing", "2px");
            tableRow.Style.Add("text-transform", "uppercase");
            tableRow.Style.Add("text-align", "left");
            tableRow.Style.Add("background", "#a777ad"); // #a777ad
            tableRow.Style.Add("font", "bold 11px  arial,verdana,helvetica,sans-serif");

            TableCell cellEnabled = new TableCell();
            cellEnabled.Text = "Enabled";
            cellEnabled.Style.Add("padding", "5px");
            cellEnabled.Style.Add("color", "#ffffff");

            TableCell mandatoryTfaTableCell = new TableCell();
            mandatoryTfaTableCell.Text = "Mandatory Two Factor Authentication";
            mandatoryTfaTableCell.Style.Add("padding", "5px");
            mandatoryTfaTableCell.Style.Add("color", "#ffffff");

            TableCell cellAppVersion = new TableCell();
            cellAppVersion.Text = "Application";
            cellAppVersion.Style.Add("padding", "5px");
            cellAppVersion.Style.Add("color", "#ffffff");

            TableCell cellConfiguration = new TableCell();
            cellConfiguration.Text = "Configuration";
            cellConfiguration.Style.Add("padding", "5px");
            cellConfiguration.Style.Add("color", "#ffffff");

            TableCell cellSecurityInfo = new TableCell();
            cellSecurityInfo.Text = "Security Info";
            cellSecurityInfo.Style.Add("padding", "5px");
            cellSecurityInfo.Style.Add("color", "#ffffff");

            TableCell cellPermissionSetTmp = new TableCell();
            cellPermissionSetTmp.Text = "Generate Role Script";
            cellPermissionSetTmp.Style.Add("padding", "5px");
            cellPermissionSetTmp.Style.Add("color", "#ffffff");
            
            TableCell cellValidateMeta = new TableCell();
            cellValidateMeta.Text = "Validate Meta";
            cellValidateMeta.Style.Add("padding", "5px");
            cellValidateMeta.Style.Add("color", "#ffffff");

            TableCell cellDeployMeta = new TableCell();
            cellDeployMeta.Text = "Deploy Meta";
            cellDeployMeta.Style.Add("padding", "5px");
            cellDeployMeta.Style.Add("color", "#ffffff");

            // The header always has six fixed columns, plus the PO column when enablePOGrant is
            // set, plus Validate Meta and Deploy Meta. Data rows only add their last two cells
            // when the app can be enabled in EE, so some rows are shorter than the header.
            tableRow.Cells.Add(cellEnabled);
            tableRow.Cells.Add(mandatoryTfaTableCell);
            tableRow.Cells.Add(cellAppVersion);
            tableRow.Cells.Add(cellConfiguration);
            tableRow.Cells.Add(cellSecurityInfo);
            tableRow.Cells.Add(cellPermissionSetTmp);

            if (enablePOGrant)
            {
                TableCell cellPresentationObject = new TableCell();
                cellPresentationObject.Text = "Generate PO Script";
                cellPresentationObject.Style.Add("padding", "5px");
                cellPresentationObject.Style.Add("color", "#ffffff");
                tableRow.Cells.Add(cellPresentationObject);
            }

            tableRow.Cells.Add(cellValidateMeta);
            tableRow.Cells.Add(cellDeployMeta);

            table.Rows.Add(tableRow);

            // sort available configurations
            var configurationsSorted = new SortedList<string, InstanceAppConfiguration>();
            // The key joins name and version with "^", so the rows are grouped by app and then
            // ordered by version as a string, not as a number. For example, "Orders^10.1" sorts
            // before "Orders^9.0". SortedList.Add throws if two configurations produce the same
            // key.
            foreach (var cfg in availableAppConfigurations)
            {
                if(cfg.admin_enabled)
                {
                    configurationsSorted.Add(cfg.app_name + "^" + cfg.version, cfg);
                }
            }

            // Table data rows
            foreach (var availableAppConfiguration in configurationsSorted.Values)
            {
                // A configuration whose app is not known to AppManager gets no row at all.
                var app = AppManager.Instance.GetApp(availableAppConfiguration.app_name, availableAppConfiguration.version);

                if(app != null)
                {
                    TableRow row = new TableRow();

                    // Table cells
                    // Checkbox
                    TableCell cb1 = new TableCell();
                    // The ID is the plain concatenation of name and version. FindCheckBox looks
                    // checkboxes up by their attributes, not by this ID.
                    CheckBox checkBox = new CheckBox();
                    checkBox.Checked = availableAppConfiguration.enabled;
                    checkBox.ID = availableAppConfiguration.app_name + availableAppConfiguration.version;
                    checkBox.Attributes.Add("app_name", availableAppConfiguration.app_name);
                    checkBox.Attributes.Add("version", availableAppConfiguration.version);
                    checkBox.Attributes.Add("option", "enabled");
                    checkBox.CheckedChanged += new EventHandler(cb_CheckedChanged);
                    // AutoPostBack sends the form as soon as the box is toggled, so
                    // cb_CheckedChanged and then showMessages run on that postback.
                    checkBox.AutoPostBack = true;
                    checkBox.ViewStateMode = ViewStateMode.Enabled;
                    cb1.Style.Add("padding", "5px");
                    cb1.Controls.Add(checkBox);

                    // MandatoryTfa Checkbox
                    TableCell mandatoryTfaTableData = new TableCell();
                    CheckBox mandatoryTfaCheckbox = new CheckBox();
                    // The box is ticked only when the stored flag is set and the app supports
                    // mandatory two-factor authentication. For apps without that support it is
                    // also disabled, so it cannot be switched on.
                    mandatoryTfaCheckbox.Checked = availableAppConfiguration.mandatory_tfa && app.SupportsMandatoryTwoFactorAuthentication;
                    mandatoryTfaCheckbox.Enabled = app.SupportsMandatoryTwoFactorAuthentication;
                    mandatoryTfaCheckbox.Attributes.Add("app_name", availableAppConfiguration.app_name);
                    mandatoryTfaCheckbox.Attributes.Add("version", availableAppConfiguration.version);
                    // The option value tells SaveConfiguration which field of the configuration
                    // this box maps to.
                    mandatoryTfaCheckbox.Attributes.Add("option", "mandatory_tfa");
                    mandatoryTfaCheckbox.CheckedChanged += new EventHandler(cbMandatoryTfa_CheckedChanged);
                    mandatoryTfaCheckbox.AutoPostBack = true;
                    mandatoryTfaCheckbox.ViewStateMode = ViewStateMode.Enabled;
                    mandatoryTfaTableData.Style.Add("padding", "5px");
                    mandatoryTfaTableData.Controls.Add(mandatoryTfaCheckbox);


                    TableCell cell2 = new TableCell();
                    cell2.Style.Add("padding", "5px");
                    cell2.Controls.Add(new LiteralControl(availableAppConfiguration.app_name + " " + availableAppConfiguration.version));

                    row.Cells.Add(cb1);
                    row.Cells.Add(mandatoryTfaTableData);
                    row.Cells.Add(cell2);

                    if(app.AppConfiguration != null)
                    {
                        // The target page URL is kept in CommandName. lbCommandRedirect_Click
                        // redirects to it, and the query carries app name, version and system id.
                        LinkButton lb1 = new LinkButton();
                        lb1.Text = "Configure";
                        // Used for event handler
                        lb1.Attributes["command"] = "configuration";
                        //Redirecting to AppConfigDetail.aspx
                        lb1.CommandName = "AppConfigDetail.aspx?app_name=" + availableAppConfiguration.app_name + "&version=" + availableAppConfiguration.version + "&system_id=" + SystemId;
                        lb1.Click += new EventHandler(lbCommandRedirect_Click);
                        TableCell cell3 = new TableCell();
                        cell3.Style.Add("padding", "5px");
                        cell3.Controls.Add(lb1);
                        row.Cells.Add(cell3);
                    }
                    else
                    {
                        TableCell cell3 = new TableCell();
                        // An empty cell keeps the column position when the app has no
                        // configuration to edit.
                        cell3.Controls.Add(new Literal());  
                        row.Cells.Add(cell3);
                    }

                    if(app.SecurityObjectAttributes.Count > 0)
                    {
                        //Security Info
                        LinkButton lb2 = new LinkButton();
                        // This button reuses lbCommandRedirect_Click, so its command attribute is
                        // never read; the click simply navigates to the security-info page.
                        lb2.Text = ">>";
                        lb2.Attributes.Add("app_name", availableAppConfiguration.app_name);
                        lb2.Attributes.Add("version", availableAppConfiguration.version);
                        lb2.Attributes["command"] = "generatePOScriptTmp"; // Used for event handler
                        lb2.CommandName = "SecurityInfoDetail.aspx?app_name=" + availableAppConfiguration.app_name + "&version=" + availableAppConfiguration.version + "&system_id=" + SystemId;
                        lb2.Click += new EventHandler(lbCommandRedirect_Click);
                        TableCell cell4 = new TableCell();
                        cell4.Style.Add("padding", "5px");
                        cell4.Controls.Add(lb2);
                        row.Cells.Add(cell4);

                        //Role Definition PermissionSetTmp
                        LinkButton lb3 = new LinkButton();
                        // Role-script download. lbRoleScript_Click reads app_name and version from
                        // these attributes.
                        lb3.Text = ">>";
                        lb3.Attributes.Add("app_name", availableAppConfiguration.app_name);
                        lb3.Attributes.Add("version", availableAppConfiguration.version);
                        lb3.Attributes["command"] = "generateRoleScript"; // Used for event handler
                        lb3.Click += new EventHandler(lbRoleScript_Click);
                        TableCell cell3 = new TableCell();
                        cell3.Style.Add("padding", "5px");
                        cell3.Controls.Add(lb3);
                        row.Cells.Add(cell3);

                        if (enablePOGrant)
                        {
                            LinkButton lb4 = new LinkButton();
                            lb4.Text = ">>";
                            lb4.Attributes.Add("app_name", availableAppConfiguration.app_name);
                            lb4.Attributes.Add("version", availableAppConfiguration.version);
                            lb4.Attributes["command"] = "generatePOScript"; // Used for event handler
                            lb4.Click += new EventHandler(lbPOScript_Click);
                            TableCell cell5 = new TableCell();
                            cell5.Style.Add("padding", "5px");
                            cell5.Controls.Add(lb4);
                            row.Cells.Add(cell5);
                        }
                    }
                    else
                    {
                        // With no security object attributes, two blank cells stand in for the
                        // Security Info and Role Script columns.
                        row.Cells.Add(new TableCell());
                        row.Cells.Add(new TableCell());
                    }

                    // The meta buttons appear only for apps that can be enabled in EE. The
                    // handlers for those buttons also require the session to be logged in to this
                    // system (ValidateSystem).
                    if(app.CanEnableAppInEE())
                    {
                        // Validate Meta
                        LinkButton lb5 = new LinkButton();
                        lb5.Text = ">>";
                        lb5.Attributes.Add("app_name", availableAppConfiguration.app_name);
                        lb5.Attributes.Add("version", availableAppConfiguration.version);
                        lb5.Attributes["command"] = "validateMeta"; // Used for event handler
                        lb5.Click += new EventHandler(lbValidateMeta_Click);
                        TableCell cell6 = new TableCell();
                        cell6.Style.Add("padding", "5px");
                        cell6.Controls.Add(lb5);
                        row.Cells.Add(cell6);

                        // Deploy Meta
                        LinkButton lb6 = new LinkButton();
                        lb6.Text = ">>";
                        lb6.Attributes.Add("app_name", availableAppConfiguration.app_name);
                        lb6.Attributes.Add("version", availableAppConfiguration.version);
                        lb6.Attributes["command"] = "deployMeta"; // Used for event handler
                        lb6.Click += new EventHandler(lbDeployMeta_Click);
                        TableCell cell7 = new TableCell();
                        cell7.Style.Add("padding", "5px");
                        cell7.Controls.Add(lb6);
                        row.Cells.Add(cell7);
                    }
                    

                    table.Rows.Add(row);
                }
            }

            // The table is added last, after all rows are built, into the placeholder from the
            // markup.
            AppPlaceHolder.Controls.Add(table);
        }

        /// <summary>
        /// Shows the login-block settings and, when blocking is active, the list of blocked users.
        /// Blocking counts as active only when both the stored duration and the threshold are
        /// positive. Disabled settings are stored as null or as negative values, so zero, negative
        /// and missing values all read as off.
        /// </summary>
        protected void RenderAuthenticationBlockInfo(string systemId)
        {
            if (string.IsNullOrEmpty(systemId))
            {
                return;
            }

            ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(systemId);
            if (instance == null)
            {
                return;
            }

            bool authenticationBlockCheckboxEnabled = instance.authentication_block_seconds != null && instance.authentication_block_seconds > 0 
                && instance.authentication_block_threshold != null && instance.authentication_block_threshold > 0;

            // this is not a postback so set display values
            if (!IsPostBack)
            {
                // Only a first GET copies stored state into the controls. On a postback, the
                // posted checkbox and text box values are kept so that the handlers see what the
                // user entered.
                cbAuthenticationBlockEnabled.Checked = authenticationBlockCheckboxEnabled;
                tbAuthenticationBlockDuration.Enabled = authenticationBlockCheckboxEnabled;
                tbAuthenticationBlockThreshold.Enabled = authenticationBlockCheckboxEnabled;
            }

            // enable control if checkbox is enabled
            if (authenticationBlockCheckboxEnabled)
            {
                // The text boxes are only filled on a first GET, so a reload after saving shows
                // the stored numbers.
                if (!IsPostBack)
                {
                    tbAuthenticationBlockDuration.Text = instance.authentication_block_seconds.ToString();
                    tbAuthenticationBlockThreshold.Text = instance.authentication_block_threshold.ToString();
                }
            }
            else
            {
                // When blocking is off, the blocked-users panel is hidden and no table is built,
                // so unblock links don't exist on that request.
                PanelBlockedUsersTable.Visible = false;
                return;
            }

            // create table markup
            Table blockedUsersTable = new Table();
            // Rebuilt on every request, like the apps table, so the per-user Unblock command
            // handlers can fire on postback.
            blockedUsersTable.CssClass = "tableData";
            blockedUsersTable.CellSpacing = 0;
            blockedUsersTable.BorderWidth = 1;
            
            // header
            TableHeaderRow tableHeaders = new TableHeaderRow();
            tableHeaders.CssClass = "tableHeader";
            TableHeaderCell usernameHeader = new TableHeaderCell();
            usernameHeader.Text = "Username";
            TableHeaderCell actionsHeader = new TableHeaderCell();
            actionsHeader.Text = "Actions";
            tableHeaders.Cells.Add(usernameHeader);
            tableHeaders.Cells.Add(actionsHeader);
            blockedUsersTable.Rows.Add(tableHeaders);

            // get blocked users
            foreach (string blockedUser in ProductionStorageUtil.BlockedUsers(instance))
            {
                // Each row carries the username as CommandArgument, which lbUnblockUser_Click
                // reads back.
                TableRow blockedUserEntryRow = new TableRow();
                blockedUserEntryRow.Cells.Add(new TableCell() { Text = blockedUser});

                LinkButton unblockLink = new LinkButton();
                unblockLink.Text = "Unblock";
                unblockLink.CommandArgument = blockedUser;
                unblockLink.Command += new CommandEventHandler(lbUnblockUser_Click);
                TableCell linkCell = new TableCell();
                linkCell.Controls.Add(unblockLink);
                blockedUserEntryRow.Cells.Add(linkCell);
                
                blockedUsersTable.Rows.Add(blockedUserEntryRow);
            }

            // no users are blocked
            if (blockedUsersTable.Rows.Count == 1)
            {
                // A count of 1 means only the header row was added. A placeholder row spanning
                // both columns is shown and Unblock All is disabled.
                TableRow noUsersBlockedRow = new TableRow();
                noUsersBlockedRow.Cells.Add(new TableCell() { Text = "&lt;no blocked users&gt;", ColumnSpan = 2 });
                blockedUsersTable.Rows.Add(noUsersBlockedRow);
                lbUnblockAll.Enabled = false;
            }

            AuthenticationBlockPlaceholder.Controls.Add(blockedUsersTable);
        }

        /// <summary>
        /// Sets the device-approval checkbox from the instance's stored setting. NotUsed clears it
        /// and AppBased ticks it; any other value leaves the checkbox as it was. Page_Load calls
        /// this only on the first GET.
        /// </summary>
        protected void setDeviceApproval(string systemId)
        {
            ServiceInstanceDataSource serviceInstanceDS = new ServiceInstanceDataSource();
            DeviceApprovalUsage deviceApproval = ServiceInstanceExt.GetDeviceApproval(ProductionStorageUtil.GetServiceInstance(systemId));

            if (deviceApproval == DeviceApprovalUsage.NotUsed)
            {
                this.DeviceApprovalCheckBox.Checked = false;
            }

            if (deviceApproval == DeviceApprovalUsage.AppBased)
            {
                this.DeviceApprovalCheckBox.Checked = true;
            }

        }
        /// <summary>
        /// Unblocks one user, named by the link's CommandArgument, for the system in the query
        /// string. It returns without doing anything when either value is missing, and otherwise
        /// reloads the page so the list is rebuilt.
        /// </summary>
        private void lbUnblockUser_Click(object sender, CommandEventArgs e)
        {
            string systemId = this.Page.Request.QueryString["system_id"];
            if (string.IsNullOrEmpty(systemId))
            {
                return;
            }

            if (e.CommandArgument == null || string.IsNullOrEmpty(e.CommandArgument.ToString()))
            {
                return;
            }

            string username = e.CommandArgument.ToString();
            ProductionStorageUtil.UnblockUser(systemId, username);

            Response.Redirect(Request.RawUrl);
        }

        /// <summary>
        /// Unblock All. After checking that the instance exists, it calls UnblockUser with a null
        /// username instead of a name, then reloads the page.
        /// </summary>
        protected void lbUnblockAll_Click(object sender, EventArgs e)
        {
            string systemId = this.Page.Request.QueryString["system_id"];
            if (string.IsNullOrEmpty(systemId))
            {
                return;
            }

            ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(systemId);
            if (instance == null)
            {
                return;
            }

            ProductionStorageUtil.UnblockUser(systemId, null);

            Response.Redirect(Request.RawUrl);
        }

        /// <summary>
        /// Saves the login-block settings and reloads. When enabled, both values are parsed from
        /// the text boxes, which the validators have already required to be positive integers.
        /// </summary>
        protected void btnUpdateAuthBlockSettings_Click(object sender, EventArgs e)
        {
            string systemId = this.Page.Request.QueryString["system_id"];
            if (string.IsNullOrEmpty(systemId))
            {
                return;
            }

            ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(systemId);
            if (instance == null)
            {
                return;
            }

            if (cbAuthenticationBlockEnabled.Checked)
            {
                if (validatorAuthBlockDuration.IsValid && validatorAuthBlockThreshold.IsValid)
                {
                    instance.authentication_block_seconds = int.Parse(tbAuthenticationBlockDuration.Text);
                    instance.authentication_block_threshold = int.Parse(tbAuthenticationBlockThreshold.Text);
                }
            }
            else
            {
                // When blocking is switched off, the entered numbers are kept but negated. For
                // example, a duration of 300 is stored as -300 and a threshold of 5 as -5. An
                // empty or non-numeric box is stored as null. Negative values read as off in
                // RenderAuthenticationBlockInfo, and Math.Abs recovers them when blocking is
                // turned back on.
                int parsedInt = -1;
                int? durationInt = null;
                if (!string.IsNullOrEmpty(tbAuthenticationBlockDuration.Text) && int.TryParse(tbAuthenticationBlockDuration.Text, out parsedInt))
                {
                    durationInt = -1 * parsedInt;
                }

                parsedInt = -1;
                int? thresholdInt = null;
                if (!string.IsNullOrEmpty(tbAuthenticationBlockThreshold.Text) && int.TryParse(tbAuthenticationBlockThreshold.Text, out parsedInt))
                {
                    thresholdInt = -1 * parsedInt;
                }

                instance.authentication_block_seconds = durationInt;
                instance.authentication_block_threshold = thresholdInt;
            }
            // The instance is saved, and the page reloaded, on every path through this method,
            // whatever the checkbox state.
            ProductionStorageUtil.SaveServiceInstance(instance);

            Response.Redirect(Request.RawUrl);
        }

        /// <summary>
        /// Runs on postback when the blocking checkbox is toggled, before the button click is
        /// handled.
        /// </summary>
        protected void cbAuthenticationBlockEnabled_CheckedChanged(object sender, EventArgs e)
        {
            ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(this.Page.Request.QueryString["system_id"]);
            if (instance == null)
            {
                return;
            }

            // if checkbox is checked, we must populate text boxes before code continues so that validators pass before unblocking user and reloading
            if (cbAuthenticationBlockEnabled.Checked)
            {
                // Empty boxes are filled with the absolute value of the stored setting, or of the
                // class default when nothing is stored. For example, a stored -300 becomes "300".
                // The validators then pass when the values are saved.
                tbAuthenticationBlockDuration.Enabled = true;
                if (string.IsNullOrEmpty(tbAuthenticationBlockDuration.Text))
                {
                    tbAuthenticationBlockDuration.Text = Math.Abs(instance.authentication_block_seconds ?? ServiceInstance.authentication_block_seconds_default).ToString();
                }

                tbAuthenticationBlockThreshold.Enabled = true;
                if (string.IsNullOrEmpty(tbAuthenticationBlockThreshold.Text))
                {
                    tbAuthenticationBlockThreshold.Text = Math.Abs(instance.authentication_block_threshold ?? ServiceInstance.authentication_block_threshold_default).ToString();
                }
            }

            // if the checkbox is being unchecked, disable text boxes when not posting back
            // when posting back, code must continue to allow validators to pass before unblocking user and page reloading
            else
            {
                // Disabled boxes show that the values will be stored as off.
                tbAuthenticationBlockDuration.Enabled = false;
                tbAuthenticationBlockThreshold.Enabled = false;
            }
        }

        /// <summary>
        /// Shared by both login-block validators. The input is always valid while blocking is off.
        /// While on, it must parse as an integer greater than zero: "5" passes, while "0", "-3",
        /// "abc" and an empty value fail.
        /// </summary>
        protected void validatorAuthBlockParam_Validate(object source, ServerValidateEventArgs args)
        {
            int parsedInt = -1;
            args.IsValid = !cbAuthenticationBlockEnabled.Checked || (cbAuthenticationBlockEnabled.Checked && !string.IsNullOrEmpty(args.Value) && int.TryParse(args.Value, out parsedInt) && parsedInt > 0);
        }

        private ApplicationVersion GetApplicationVersion(string systemID)
        {
            // Starts from the first value Enum.GetValues returns. If the stored uplink version
            // string doesn't parse, Enum.TryParse sets appVersion to the enum's zero value.
            ApplicationVersion appVersion = (ApplicationVersion)Enum.GetValues(typeof(ApplicationVersion)).GetValue(0);

            ServiceInstance serviceInstance = new ServiceInstanceDataSource().Get(systemID);
            if (serviceInstance != null)
            {
                Enum.TryParse(serviceInstance.uplink_ifsapp_version, out appVersion);
            }

            return appVersion;
        }

        /// <summary>
        /// Handles a toggle of an app's enabled checkbox. Unticking asks for confirmation in the
        /// browser. Ticking an EE app requires a login to this system, a cloud connection and
        /// deployed metadata, and activates the app remotely. After that, other enabled versions of
        /// the same app decide whether to enable directly, copy a configuration or ask about a
        /// minor-version switch.
        /// </summary>
        private void showMessages(Control senderControl)
        {
            CheckBox checkbox = senderControl as CheckBox;
            string appName = checkbox.Attributes["app_name"];
            string version = checkbox.Attributes["version"];
            string systemId = this.Page.Request.QueryString["system_id"];
            string id = checkbox.ID;
            
            Weltador.Cloud.ObjectModel.App app = AppManager.Instance.GetApp(appName, version);

            // Unticking an EE app for a system the session isn't logged in to puts the tick back
            // and stops there. ValidateSystem has already queued the error message.
            if (!checkbox.Checked)
            {
                if(app.CanEnableAppInEE())
                {
                    if (!ValidateSystem(systemId))
                    {
                        checkbox.Checked = true;
                        return;
                    }
                }
                    
                // will only happen when checkbox unchecked
                // add app_name and version details for session
                Session["app_name"] = appName;
                // The name and version are kept in session for the confirmation flow. The disable
                // itself is not written here; the dialog script gets the checkbox ID and the
                // message text.
                Session["version"] = version;
                string msg = "Are you sure you want to disable this app version for system id " + systemId + "?";
                string script = "DeleteConfirmDialog(this, 'App Configuration','" + msg + "','" + id + "');";
                ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
            }
            else
            {         
        		try
                {
                    bool updateGivenApps = false;
                    
                    if(app.CanEnableAppInEE())
                    {
                        if (!ValidateSystem(systemId))
                        {
                            return;
                        }

                        // A null connection means the session has no cloud login; that case is
                        // handled in the else branch below.
                        var cloudConnection = SessionObjects.GetCloudConnection(this);

                        if (cloudConnection != null)
                        {
                            cloudConnection.Connect();

                            List<MetaValidationResult> metaErrors = new List<MetaValidationResult>();

                            // A missing deployment is turned into a single error entry, which
                            // sends the user to the meta-validation page instead of activating the
                            // app.
                            if(!IsMetaDeployed(cloudConnection, appName, version, systemId))
                            {
                                metaErrors = metaErrors ?? new List<MetaValidationResult>();
                                metaErrors.Add(new MetaValidationResult("Meta Data must be deployed.", ValidationType.ERROR));
                            }

                            if (metaErrors.Count() > 0) 
                            {
                                checkbox.Checked = false;
                                // save meta validation messages in session
                                Session["meta_errors"] = metaErrors;

                                // Errors go through session state to MetaValidation.aspx, which is
                                // given the system id.
                                Response.Redirect(string.Format("~/MetaValidation.aspx?system_id={0}", systemId));
                            }

                            AppActivation appActivation = new AppActivation(AppManager.Instance);
                            appActivation.AppName = appName;
                            appActivation.AppVersion = version;
                            appActivation.SystemId = systemId;
                            appActivation.AppSecret = AppManagerBase.FNDSvrAppSecret;
                            appActivation.Active = true;

                            // Activation is sent before the local configuration is touched, so a
                            // failure here ends in the catch block and the row is never marked
                            // enabled.
                            cloudConnection.Put(appActivation);
                            updateGivenApps = true;
                        }
                        else
                        {
                            updateGivenApps = false;
                            checkbox.Checked = false;
                            this.FailureText.Text = "Local Admin cannot perform this operation. please login as WELTADOR Mobile Admin user to  continue!";
                        }
                    }
                    else
                    {
                        updateGivenApps = true;
                    }
                    
                    if(updateGivenApps)
                    {
                        InstanceAppConfigurationDataSource ds = new InstanceAppConfigurationDataSource();
                        InstanceAppConfiguration ac = ds.Get(appName, version, systemId);

                        // The lookups of neighbouring enabled versions decide how to enable. With
                        // no other enabled version of this app, the configuration is simply turned
                        // on and logged.
                        bool shouldUpdateGivenApps = ds.GetEnabledAppVersions(appName, systemId).Count == 0 ? true : false;
                        InstanceAppConfiguration prevAc = ds.GetPrevEnabledMajorVersion(appName, version, systemId);
                        InstanceAppConfiguration succAc = ds.GetSuccEnabledMajorVersion(appName, version, systemId);
                        InstanceAppConfiguration prevMinorAc = ds.GetPrevEnabledMinorVersion(appName, version, systemId);
                        InstanceAppConfiguration succMinorAc = ds.GetSuccEnabledMinorVersion(appName, version, systemId);

                       if (shouldUpdateGivenApps)
                        {
                            ac.enabled = true;
                            ds.Update(ac);

                            AppManager.Instance.SystemLogger.CreateAppManagementLogEntry(LogSource.ServerRole, null,
                                        string.Format("{0} enabled application \"{1}\" (version {2}) for system {3}.",
                                                        Session["PersonName"], appName, version, systemId));
                        }
                        else
                        {
                            if (prevMinorAc != null)
                            {
                                //Minor version exists with the assigned version => Give an Option to Downgrade
                                CheckBox checkboxToClick = FindCheckBox(appName, prevMinorAc.version);
                                // An enabled earlier minor version exists. Nothing is saved here;
                                // a dialog asks whether to switch. It gets that version's
                                // checkbox, found by attributes, and a CustomerPortal URL with
                                // command=enableAppVersion for the version being enabled.
                                var urlToBeRedirected = string.Format("CustomerPortal.aspx?command=enableAppVersion&systemID={0}&appName={1}&version={2}", systemId, appName , version);
                                string updateMsg = string.Format(Resources.UPGRADE_MINOR_VERSION, prevMinorAc.version);
                                var upgradeMinorVersion = string.Format("UpgradeConfirmDialog(this, '{0}','{1}','{2}','{3}','{4}');", Resources.APP_CONFIG_TITLE, updateMsg, id, checkboxToClick.ID, urlToBeRedirected);
                                ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages",
                                    upgradeMinorVersion, true);
                                return;
                            }
                            else if (succMinorAc != null)
                            {
                                //Given version is lower base version => Give an Option to upgrade
                                CheckBox checkboxToClick = FindCheckBox(appName, succMinorAc.version);
                                // Same flow when a later minor version is enabled. The message
                                // gets the enabled version and this configuration's version.
                                var urlToBeRedirected = string.Format("CustomerPortal.aspx?command=enableAppVersion&systemID={0}&appName={1}&version={2}", systemId, appName, version);
                                string updateMsg = string.Format(Resources.DOWNGRADE_MINOR_VERSION, succMinorAc.version, ac.version);
                                var upgradeMinorVersion = string.Format("UpgradeConfirmDialog(this, '{0}','{1}','{2}','{3}','{4}');", Resources.APP_CONFIG_TITLE, updateMsg, id, checkboxToClick.ID, urlToBeRedirected);
                                ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages",
                                    upgradeMinorVersion, true);
                                return;
                            }
                            else if (prevAc != null) //Major version exists with the assigned version
                            {
                                // For an enabled earlier major version, its stored configuration
                                // is copied onto the version being enabled.
                                ac.enabled = true;
                                ac.configuration = prevAc.configuration;
                                ds.Update(ac);
                            }
                            else if (succAc != null) //Major version exists with the assigned version
                            {
                                ac.enabled = true;                                
                                ds.Update(ac);
                            }
                            else
                            {
                                // No neighbouring version matched, so nothing is enabled and the
                                // case is only traced.
                                System.Diagnostics.Trace.TraceError(string.Format("Couldn't enable App: '{0}' with Version: '{1}' for System ID: '{2}'.", appName, version, systemId));
                            }
                        }
                        // The last-update marker is bumped and the page reloaded, so the table
                        // shows the new state.
                        AppManager.UpdateLastUpdateMeta();
                        Response.Redirect(Request.RawUrl);

                    }
                    
                } catch (Exception ex)
                {
                    // Any failure unticks the box and shows the exception message on the page.
                    checkbox.Checked = false;
                    this.FailureText.Text = ex.Message;
                }
            }
            
        }

        /// <summary>
        /// Sends a metadata deployment request for one app version on the given system over the
        /// cloud connection. The caller must have connected first.
        /// </summary>
        private void DeployMeta(CloudConnection cloudConnection, string appName, string appVersion, string systemId)
        {
            MetaDataDeployment appActivation = new MetaDataDeployment(AppManager.Instance);
            appActivation.AppName = appName;
            appActivation.AppVersion = appVersion;
            appActivation.SystemId = systemId;
            appActivation.AppSecret = AppManagerBase.FNDSvrAppSecret;
            appActivation.CreateAppEvents = true;

            cloudConnection.Put(appActivation);
        }

        /// <summary>
        /// Queries the same deployment resource with the same fields. Only the first returned entry
        /// is read, and it must report Deployed. A null or empty result counts as not deployed.
        /// </summary>
        private bool IsMetaDeployed(CloudConnection cloudConnection, string appName, string appVersion, string systemId)
        {
            MetaDataDeployment query = new MetaDataDeployment(AppManager.Instance);
            query.AppName = appName;
            query.AppVersion = appVersion;
            query.SystemId = systemId;
            query.AppSecret = AppManagerBase.FNDSvrAppSecret;
            query.CreateAppEvents = true;

            var metaDataDeployment = cloudConnection.Get(query, 0, 0);
            return metaDataDeployment != null && metaDataDeployment.Count() > 0 && metaDataDeployment[0].Deployed;
        }

        /// <summary>
        /// Asks the validator resource for the app version. It returns the Errors of the first
        /// result, or null when there is no result or that result has no error list.
        /// lbValidateMeta_Click treats null as success.
        /// </summary>
        private IEnumerable<MetaValidationResult> ValidateMeta(CloudConnection cloudConnection, string appName, string appVersion, string systemId)
        {
            MetaDataValidator query = new MetaDataValidator(AppManager.Instance);
            query.AppName = appName;
            query.AppVersion = appVersion;
            query.SystemId = systemId;
            query.AppSecret = AppManagerBase.FNDSvrAppSecret;

            var metaDataValidation = cloudConnection.Get(query, 0, 0);
            if(metaDataValidation != null && metaDataValidation.Count() > 0 && metaDataValidation.First().Errors != null)
            {
                return metaDataValidation.First().Errors;
            }

            return null;
        }

        /// <summary>
        /// Finds the checkbox carrying the given app_name and version attributes. Both checkboxes
        /// in a row carry them, but GetAllControls yields cells in order, so the enabled checkbox
        /// in the first cell is reached before the two-factor one. Returns null when nothing
        /// matches.
        /// </summary>
        private CheckBox FindCheckBox(string appName, string version)
        {
            foreach (Control control in GetAllControls(this.Page))
            {
                if(control is CheckBox)
                {
                    CheckBox checkbox = control as CheckBox;
                    if(checkbox.Attributes["app_name"] != null && checkbox.Attributes["app_name"].ToString() == appName && 
                        checkbox.Attributes["version"] != null && checkbox.Attributes["version"].ToString() == version)
                        return checkbox as CheckBox ;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursively yields every control under root, children before their parent, and the root
        /// itself last. Each call walks the whole tree again.
        /// </summary>
        public IEnumerable<Control> GetAllControls(Control root)
        {
            foreach (Control control in root.Controls)
            {
                foreach (Control control2 in this.GetAllControls(control))
                {
                    yield return control2;
                }
            }
            yield return root;
        }

        /// <summary>
        /// Writes every app checkbox's state to its configuration. Only controls whose type is
        /// exactly CheckBox and that have an app_name attribute count, so the device-approval and
        /// login-block checkboxes are skipped. The option attribute picks the field to change. A
        /// store update happens only when the value differs, and the last-update marker only if
        /// something changed.
        /// </summary>
        private void SaveConfiguration(Control senderControl, string SystemId)
        {
            InstanceAppConfigurationDataSource ds = new InstanceAppConfigurationDataSource();
            
            var cbList = GetAllControls(this.Page);

            bool hasChanged = false;
            // save configurations
            foreach (var cb in cbList)
            {
                if (cb.GetType() == typeof(CheckBox))
                {
                    var app_name = ((CheckBox)cb).Attributes["app_name"];
                    var version = ((CheckBox)cb).Attributes["version"];
                    var option = ((CheckBox)cb).Attributes["option"];
                    if (app_name != null)
                    {
                        var enabled = ((CheckBox)cb).Checked;
                        var ac = ds.Get(app_name, version, SystemId);
                        if (ac != null)
                        {
                            if (option == "enabled" && ac.enabled != enabled)
                            {
                                ac.enabled = enabled;
                                ds.Update(ac);
                                hasChanged = true;
                            }

                            if (option == "mandatory_tfa" && ac.mandatory_tfa != enabled)
                            {
                                ac.mandatory_tfa = enabled;
                                ds.Update(ac);
                                hasChanged = true;
                            }
                        }
                    }
                }
            }

            if(hasChanged)
            {
                AppManager.UpdateLastUpdateMeta();
            }
            // The page is always reloaded, whether or not anything changed.
            Response.Redirect(Request.RawUrl);
        }

        private bool ValidateSystem(string systemID)
        {
            // The comparison ignores case. A session whose stored SystemID is a different system
            // gets a browser error message and a false result. systemID must not be null here.
            if (!systemID.Equals((string)Session["SystemID"], StringComparison.InvariantCultureIgnoreCase))
            {
                string msg = "You must be logged in to the System for which you want to Validate Meta Data, Deploy Meta Data or Activate/Deactivate.";
                string script = string.Format("ShowMessage(this, 'Error','{0}');", msg);
                ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the two-factor flag for the row's app version and system, only when it differs
        /// from the checkbox. The log entry's fifth argument reads "mandatory" or "optional".
        /// </summary>
        private void UpdateMandatoryTfa(CheckBox mandatoryTfaCheckbox, string systemId)
        {
            var app_name = mandatoryTfaCheckbox.Attributes["app_name"];
            var version = mandatoryTfaCheckbox.Attributes["version"];

            InstanceAppConfigurationDataSource ds = new InstanceAppConfigurationDataSource();

            var appConfiguration = ds.Get(app_name, version, systemId);

            if (appConfiguration != null && appConfiguration.mandatory_tfa != mandatoryTfaCheckbox.Checked)
            {
                appConfiguration.mandatory_tfa = mandatoryTfaCheckbox.Checked;
                ds.Update(appConfiguration);
                AppManager.UpdateLastUpdateMeta();

                AppManager.Instance.SystemLogger.CreateAppManagementLogEntry(LogSource.ServerRole, null,
                                        string.Format("{0} made TFA {4} for application \"{1}\" (version {2}) for system {3}.",
                                                        Session["PersonName"], app_name, version, systemId, mandatoryTfaCheckbox.Checked ? "mandatory" : "optional" ));
            }
        }

        /// <summary>
        /// Entry point for every request. The order matters: the sign-in and system checks come
        /// first, then the dynamic tables are rebuilt so postback events can reach their handlers,
        /// and device approval is read last, once the checkbox has its state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            SystemId = this.Page.Request.QueryString["system_id"];

            // A session without SessionID is sent to sign-in. Response.Redirect ends the request,
            // so nothing below runs for it.
            if (Session["SessionID"] == null)                
                Response.Redirect("~/SignIn.aspx");

            string systemId = WebUtils.GetRequestParam(this, "system_id");
            string command = WebUtils.GetRequestParam(this, "command");
            
            ServiceInstanceDataSource serviceInstances = new ServiceInstanceDataSource();
            // A missing or unknown system id sends the user back to the customer portal.
            if (string.IsNullOrEmpty(systemId) || !serviceInstances.Exist(systemId))
            {
                Response.Redirect("~/CustomerPortal.aspx");
            }
            else
            {
                lblConfigureSystem.Text = systemId;
            }

            // render blocked users
            RenderAuthenticationBlockInfo(systemId);

            // render available apps
            GetAvailableApps(systemId);
            
            if (!IsPostBack)
            {
                // Only the first load reads the stored setting; on postbacks the checkbox keeps
                // its posted value.
                setDeviceApproval(SystemId);
                lblConfigureSystem.Text = SystemId;
            }

            // The approval panel and the device-register link are shown only while device approval
            // is ticked.
            if (!DeviceApprovalCheckBox.Checked)
            {
                this.PanelInstanceAppApprovalConfiguration.Visible = false;

            }
            else
            {
                this.PanelInstanceAppApprovalConfiguration.Visible = true;

                deviceRegisterLink.NavigateUrl = "~\\DeviceApproval.aspx?systemId=" + SystemId;
                deviceRegisterLink.Text = "Device Register for " + SystemId;
            }


        }

        /// <summary>
        /// Sends the app's role script as a text download. The role-script buttons built in
        /// GetAvailableApps always carry the generateRoleScript command; a button with any other
        /// command is redirected to its CommandName instead.
        /// </summary>
        private void lbRoleScript_Click(object sender, EventArgs e)
        {
            LinkButton lb = (sender as Control) as LinkButton;
            
            //Define event in code behind
            if (lb.Attributes["command"] != "generateRoleScript")
            {
                var urlToBeRedirected = lb.CommandName;
                Response.Redirect(urlToBeRedirected);
            }

            string name = lb.Attributes["app_name"];
            string version = lb.Attributes["version"];
            // The system id comes from session InstSysId, not from the query string. The stored
            // configuration, when not empty, is loaded into the app before the script is
            // generated.
            string systemId = Session["InstSysId"].ToString();

            Weltador.Cloud.ObjectModel.App app = AppManager.Instance.GetApp(name, version);

            if (app.AppConfiguration != null)
            {
                InstanceAppConfiguration ac = new InstanceAppConfigurationDataSource().Get(app.Name, app.Version, systemId);

                if (!string.IsNullOrEmpty(ac.configuration))
                    app.AppConfiguration = app.AppConfiguration.Deserialize(ac.configuration);
            }
            
            ApplicationVersion appVersion = GetApplicationVersion(systemId);

            Response.ContentType = "text/plain";
            Response.HeaderEncoding = Encoding.ASCII;
            // File name example: app "Work Orders", version "10.2" gives
            // AppRole_Work_Orders_10_2.sql.
            Response.AddHeader("content-disposition", "attachment;filename=" + string.Format("AppRole_{0}_{1}.sql", name.Replace(' ', '_'), version.Replace('.', '_')));
            // Clear drops the page output buffered so far so that only the script is sent. End
            // then stops the page from rendering after the script.
            Response.Clear();
            using (StreamWriter stream = new StreamWriter(Response.OutputStream, Encoding.ASCII))
            {
                stream.Write(app.GenerateRoleScript(appVersion));
            }
            Response.End();
        }


        /// <summary>
        /// Same pattern as lbRoleScript_Click for the presentation-object download. Its buttons
        /// only exist while enablePOGrant is set.
        /// </summary>
        private void lbPOScript_Click(object sender, EventArgs e)
        {
            LinkButton lb = (sender as Control) as LinkButton;

            //Define event in code behind
            if (lb.Attributes["command"] != "generatePOScript")
            {
                var urlToBeRedirected = lb.CommandName;
                Response.Redirect(urlToBeRedirected);
            }

            string name = lb.Attributes["app_name"];
            string version = lb.Attributes["version"];

            Weltador.Cloud.ObjectModel.App app = AppManager.Instance.GetApp(name, version);

            if (app.AppConfiguration != null)
            {
                string systemId = Session["InstSysId"].ToString();
                InstanceAppConfiguration ac = new InstanceAppConfigurationDataSource().Get(app.Name, app.Version, systemId);

                if (!string.IsNullOrEmpty(ac.configuration))
                    app.AppConfiguration = app.AppConfiguration.Deserialize(ac.configuration);
            }

            Response.ContentType = "text/plain";
            Response.HeaderEncoding = Encoding.ASCII;
            // File name example: app "Work Orders", version "10.2" gives
            // AppPresentationObject_Work_Orders_10_2.sql.
            Response.AddHeader("content-disposition", "attachment;filename=" + string.Format("AppPresentationObject_{0}_{1}.sql", name.Replace(' ', '_'), version.Replace('.', '_')));
            Response.Clear();
            using (StreamWriter stream = new StreamWriter(Response.OutputStream, Encoding.ASCII))
            {
            }
            Response.End();
        }

        /// <summary>
        /// Runs meta validation for the row's app version. It needs a login to the system named in
        /// the request and a cloud connection; without a connection it does nothing.
        /// </summary>
        private void lbValidateMeta_Click(object sender, EventArgs e)
        {
            LinkButton lb = (sender as Control) as LinkButton;
            string appName = lb.Attributes["app_name"];
            string version = lb.Attributes["version"];
            string systemId = WebUtils.GetRequestParam(this, "system_id");

            if (!ValidateSystem(systemId))
            {
                return;
            }

            var cloudConnection = SessionObjects.GetCloudConnection(this);

            if (cloudConnection != null)
            {
                cloudConnection.Connect();

                var metaErrors = ValidateMeta(cloudConnection, appName, version, systemId);
                if (metaErrors == null)
                {
                    string script = "ShowMessage(this, 'Validate Meta','Validation completed successfully.');";
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
                }
                else 
                {
                    // save meta validation messages in session
                    Session["meta_errors"] = metaErrors;

                    // Error results pass through session state to the meta-validation page, as in
                    // showMessages.
                    Response.Redirect(string.Format("~/MetaValidation.aspx?system_id={0}", systemId));
                }
            }
        }

        /// <summary>
        /// Deploys metadata for the row's app version, logs who did it, and shows a success
        /// message. Failures are written to FailureText. It has the same login and connection
        /// preconditions as validation.
        /// </summary>
        private void lbDeployMeta_Click(object sender, EventArgs e)
        {
            LinkButton lb = (sender as Control) as LinkButton;
            string appName = lb.Attributes["app_name"];
            string version = lb.Attributes["version"];
            string systemId = WebUtils.GetRequestParam(this, "system_id");

            if (!ValidateSystem(systemId))
            {
                return;
            }

            var cloudConnection = SessionObjects.GetCloudConnection(this);

            if (cloudConnection != null)
            {
                try
                {
                    cloudConnection.Connect();

                    DeployMeta(cloudConnection, appName, version, systemId);

                    AppManager.Instance.SystemLogger.CreateAppManagementLogEntry(LogSource.ServerRole, null,
                                        string.Format("{0} deployed meta data for application \"{1}\" (version {2}) for system {3}.",
                                                        Session["PersonName"], appName, version, systemId));

                    string script = "ShowMessage(this, 'Deploy Meta','Deployment completed successfully.');";
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
                }
                catch (Exception ex)
                {
                    this.FailureText.Text = ex.Message;
                }
            }
        }

        /// <summary>
        /// Generic navigation for the Configure and Security Info buttons: CommandName holds the
        /// relative URL built in GetAvailableApps.
        /// </summary>
        private void lbCommandRedirect_Click(object sender, EventArgs e)
        {
            LinkButton lb = (sender as Control) as LinkButton;
            var urlToBeRedirected = lb.CommandName;
            Response.Redirect(urlToBeRedirected);
        }

        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            showMessages(sender as Control);
        }

        /// <summary>
        /// Runs when a two-factor checkbox is toggled. Exceptions from the store update are shown
        /// in FailureText rather than failing the page.
        /// </summary>
        private void cbMandatoryTfa_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateMandatoryTfa(sender as CheckBox, this.Page.Request.QueryString["system_id"]);
            }
            catch (Exception ex2)
            {
                this.FailureText.Text = ex2.Message;
            }
        }

        /// <summary>
        /// Stores the device-approval choice for the instance as the name of an enum value,
        /// AppBased or NotUsed. The context is cleared before saving. A missing system_id is null
        /// rather than empty, so it still passes the check.
        /// </summary>
        protected void OnCheckedChangedMethod(object sender, EventArgs e)
        {
            ServiceInstanceDataSource serviceInstanceDs = new ServiceInstanceDataSource();

            string systemId = this.Page.Request.QueryString["system_id"];

            if (systemId != "")
            {
                ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(systemId);
                
                if (this.DeviceApprovalCheckBox.Checked)
                {
                    serviceInstance.device_approval = DeviceApprovalUsage.AppBased.ToString();
                }
                else
                {
                    serviceInstance.device_approval = DeviceApprovalUsage.NotUsed.ToString();
                }

                CloudadminDataSource.ClearContext();
                ProductionStorageUtil.SaveServiceInstance(serviceInstance);

            }
        }

        /// <summary>
        /// Styles each approval row. Cell 1 holds the flag text: "True" gives checkBoxButton,
        /// anything else gives checkBoxButtonClicked with blank text. Cells 1 and 2 and their
        /// headers are hidden, so only the button and later columns show.
        /// </summary>
        protected void GridViewInstanceAppApprovalConfiguration_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                GridViewInstanceAppApprovalConfiguration.HeaderRow.Cells[1].Visible = false;

                LinkButton button = (LinkButton)e.Row.Cells[0].Controls[0];
                if (e.Row.Cells[1].Text.Equals("True"))
                {
                    button.CssClass = "checkBoxButton";
                }
                else
                {
                    button.CssClass = "checkBoxButtonClicked";
                    button.Text = " ";
                }


                e.Row.Cells[1].Visible = false;
                e.Row.Cells[2].Visible = false;
                GridViewInstanceAppApprovalConfiguration.HeaderRow.Cells[2].Visible = false;

            }
        }

        /// <summary>
        /// Handles the CHECK command. CommandArgument is the row index, and the app name comes from
        /// cell 3. Clicking toggles the setting: a button with the Clicked class, set by
        /// RowDataBound when the flag isn't "True", stores approval_required = true, and any other
        /// class stores false. A missing record is created for the instance, and the grid is
        /// rebound to show the change.
        /// </summary>
        protected void GridViewInstanceAppApprovalConfiguration_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName.Equals("CHECK"))
            {
                int index = Convert.ToInt32(e.CommandArgument);


                GridViewRow row = GridViewInstanceAppApprovalConfiguration.Rows[index];

                string cssClass = ((LinkButton)row.Cells[0].Controls[0]).CssClass;
                ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(SystemId);
                string appName = row.Cells[3].Text;


                Weltador.Cloud.AdminDb.InstanceAppApprovalConfiguration instanceAppApprovalConfiguration = 
                        ProductionStorageUtil.GetInstanceAppApprovalConfiguration(serviceInstance.service_instance_id, appName);


                if (instanceAppApprovalConfiguration == null)
                {

                    instanceAppApprovalConfiguration = new Weltador.Cloud.AdminDb.InstanceAppApprovalConfiguration();
                    instanceAppApprovalConfiguration.service_instance_id = serviceInstance.service_instance_id;
                    instanceAppApprovalConfiguration.app_name = appName;

                }

                if (cssClass.Equals("checkBoxButtonClicked"))
                {
                    instanceAppApprovalConfiguration.approval_required = true;
                }
                else
                {

                    instanceAppApprovalConfiguration.approval_required = false;

                }

                DataSourceUtil.Update(instanceAppApprovalConfiguration);
                GridViewInstanceAppApprovalConfiguration.DataBind();

            }



        }

        /// <summary>
        /// Save button: writes all app checkbox states through SaveConfiguration for the system id
        /// in the query string.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            string systemId = this.Page.Request.QueryString["system_id"];
            SaveConfiguration(sender as Control, systemId);
        }

    }
}
