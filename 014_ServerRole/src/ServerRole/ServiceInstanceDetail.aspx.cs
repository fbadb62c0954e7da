/*
 * Serves the page that creates, edits and removes one system record (a ServiceInstance), choosing
 * the action from the command request parameter. Page_Load checks sign-in, then starts a blank
 * record, loads an existing one into the form, or deletes the system whose id an earlier page left
 * in session. Between postbacks the record being worked on lives in session under the
 * ServiceInstance key. On save, btnAddSvcInstance_Click reads it back, copies the form fields onto
 * it, and inserts or updates it depending on whether its service_instance_id is still 0.
 * UpdateFieldVisibility shows the user and password fields only for some application versions.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Linq;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;

using Weltador.TouchApps.OnPremise.ServerRole.Properties;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Base;
using Weltador.Cloud.Production;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Utils;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public partial class ServiceInstanceDetail : Page
    {
        /// <summary>
        /// Session key holding the service order id that a new record is attached to; Page_Load
        /// reads it as text and parses it as an integer.
        /// </summary>
        private const String service_order_id = "service_order_id";
        private const String service_instance = "ServiceInstance";
        /// <summary>
        /// Session key holding the id of the system to delete when the page is opened with
        /// command=remove; it is cleared after the removal.
        /// </summary>
        private const String system_id_to_delete = "system_id_to_delete";

        /// <summary>
        /// Written as the key container name onto every record this page saves.
        /// </summary>
        internal const String KEY_CONTAINER_NAME = "WELTADOR_TOUCHAPPS_SERVER";

        /// <summary>
        /// Subject wrapped in double quotes. GetCertificate strips the first and last character
        /// before comparing, so the quotes must stay at both ends.
        /// </summary>
        private const String CERT_SUBJECT_NAME = "\"CN=WELTADOR TouchApps Server Certificate\"";

        /// <summary>
        /// Record being created or edited, kept in session so it survives postbacks. It stays null
        /// until Page_Load handles a new or edit command, and btnAddSvcInstance_Click relies on it
        /// being set.
        /// </summary>
        public ServiceInstance ServiceInstance
        {
            get { return Session[ServiceInstanceDetail.service_instance] as ServiceInstance; }
            set { Session[ServiceInstanceDetail.service_instance] = value; }
        }

        /// <summary>
        /// Writes one trace line per request with the local time, the postback flag and the raw
        /// URL, with any trailing '&amp;' characters removed.
        /// </summary>
        private void TraceRequest()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(DateTime.Now.ToString());
            sb.Append(' ');
            sb.AppendFormat("IsPostBack={0}", this.IsPostBack);
            sb.Append(' ');
            sb.Append(Request.RawUrl);
            System.Diagnostics.Trace.TraceInformation(sb.ToString().TrimEnd('&'));
        }

        protected void Page_Load(Object sender, EventArgs e)
        {
            // Unsigned visitors go back to sign-in. Response.Redirect with one argument ends the
            // request, so no later code runs for them.
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
            }
            // Fills the version list from every ApplicationVersion value on first load only; on
            // postbacks, view state keeps the items and the user's choice.
            if (!IsPostBack)
            {
                DropDownListApplicationsVersion.Items.Clear();
                Array result = Enum.GetValues(typeof(ApplicationVersion));
                foreach (Object variable in result)
                {
                    DropDownListApplicationsVersion.Items.Add(variable.ToString());
                }
            }
            TraceRequest();

            NameValueCollection keys = Request.Params;
            String systemId = keys["system_id"];
            String command = keys["command"];

            // Without a command there is nothing to show, so the visitor goes to the portal.
            if (String.IsNullOrEmpty(command))
            {
                Response.Redirect("~/CustomerPortal.aspx");
            }
            else if ("new".Equals(command) && !IsPostBack)
            {
                // Starts a blank record tied to the service order id in session; a missing or
                // non-numeric id sends the visitor back to the portal. The !IsPostBack guard keeps
                // a postback from replacing a record the user is filling in.
                int soid = 0;
                String ID = Session[service_order_id].ToString();
                if (String.IsNullOrEmpty(ID) || !Int32.TryParse(ID, out soid))
                {
                    Response.Redirect("~/CustomerPortal.aspx");
                }
                ServiceInstance = new ServiceInstance() { service_order_id = soid };

                // New records start with APPS8 selected, which is not in UpdateFieldVisibility's
                // list, so the credential fields start hidden.
                ApplicationVersion currentVersion = ApplicationVersion.APPS8;

                DropDownListApplicationsVersion.SelectedValue = currentVersion.ToString();

                UpdateFieldVisibility();
            }
            else if ("remove".Equals(command))
            {
                // Removal uses the id stored in session, not the system_id request parameter. The
                // session entry is then cleared, Downloads is told the system is gone, and the
                // action is logged under the signed-in person's name.
                String systemIdToRemove = Session[system_id_to_delete].ToString();
                ServiceInstance si = ProductionStorageUtil.GetServiceInstance(systemIdToRemove);
                ProductionStorageUtil.RemoveServiceInstance(si);

                Session[system_id_to_delete] = null;
                Downloads.SystemRemoved(systemIdToRemove);

                AppManagerBase.Instance.SystemLogger.CreateConfigurationUpdateLogEntry(LogSource.APPLICATIONSERVER, null, String.Format("{0} removed the system '{1}'.", Session["PersonName"], systemIdToRemove));

                Response.Redirect("~/CustomerPortal.aspx");
            }
            else if ("edit".Equals(command))
            {
                // Edit reloads the record from storage on every request, postbacks included, and
                // replaces the session copy. The form is filled only on first load, so postbacks
                // keep the user's edits.
                if (String.IsNullOrEmpty(systemId))
                {
                    Response.Redirect("~/CustomerPortal.aspx");
                }
                ServiceInstance si = ProductionStorageUtil.GetServiceInstance(systemId);
                if (si == null)
                {
                    Response.Redirect("~/CustomerPortal.aspx");
                }
                ServiceInstance = si;

                if (!IsPostBack)
                {
                    DataToForm(si);
                }
            }
        }

        /// <summary>
        /// Copies a stored record into the form. The environment list is set by index from is_test
        /// and saved back as the selected index, so list item order must match the is_test values
        /// 0, 1 and so on. The password itself is never shown; the label only says whether one is
        /// stored.
        /// </summary>
        private void DataToForm(ServiceInstance serviceInstance)
        {
            TextBoxSystemID.Text = serviceInstance.cloud_installation_id;
            TextBoxWeltadorInstallationID.Text = serviceInstance.weltador_installation_id;
            TextBoxApplicationServerURL.Text = serviceInstance.application_server_url;
            TextBoxStatus.Text = CloudAdminUtil.GetStatusDescription(serviceInstance).ToString();
            ListEnvType.SelectedIndex = serviceInstance.is_test;
            DropDownListApplicationsVersion.SelectedValue = serviceInstance.uplink_ifsapp_version;
            txtUser.Text = serviceInstance.weltador_user;
            lblPasswordInfo.Text = String.IsNullOrEmpty(serviceInstance.weltador_password) ? null : "Password is set, enter new value to change.";

            UpdateFieldVisibility();
        }

        /// <summary>
        /// Pings the URL as currently typed, not the saved one, and shows Success in green or the
        /// returned reason in red.
        /// </summary>
        protected void ButtonPingApplicationServer_Click(Object sender, EventArgs e)
        {
            String reason;
            bool success = ApplicationServerUtils.PingApplicationServer(TextBoxApplicationServerURL.Text, out reason);
            lblPingMessage.Text = success ? "Success" : reason;
            lblPingMessage.ForeColor = success ? Color.Green : Color.Red;
            lblPingMessage.Font.Size = FontUnit.Small;
        }

        /// <summary>
        /// Saves the form into the session record. A record whose service_instance_id is 0 is new:
        /// it is rejected with a dialog if its system id already exists, otherwise inserted. Any
        /// other record is updated, and a changed system id is reported as a rename. Any exception
        /// is shown in a dialog instead of redirecting.
        /// </summary>
        protected void btnAddSvcInstance_Click(Object sender, EventArgs e)
        {
            try
            {
                ServiceInstanceDataSource svcInstDs = new ServiceInstanceDataSource();
                ServiceInstance instance = ServiceInstance;
                // Kept before being overwritten so a rename can be detected after the save.
                String oldCloudInstallationId = instance.cloud_installation_id;
                instance.cloud_installation_id = TextBoxSystemID.Text;

                if (instance.service_instance_id == 0 && svcInstDs.Exist(instance.cloud_installation_id))
                {
                    String message = String.Format(Resources.ERROR_SYSTEM_ID_ALREADY_EXISTS, instance.cloud_installation_id);
                    // The message is URL-encoded before it goes into the quoted script argument,
                    // so quote characters in a system id do not end that argument early.
                    String script = String.Format("OkDialog(this, '{0}','{1}');", Resources.ERROR_TITLE, HttpUtility.UrlEncode(message));
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
                    return;
                }
                instance.weltador_installation_id = TextBoxWeltadorInstallationID.Text;
                instance.key_container_name = ServiceInstanceDetail.KEY_CONTAINER_NAME;
                instance.application_server_url = TextBoxApplicationServerURL.Text;
                // Stores the raw bytes of the local server certificate, or null when none matches.
                instance.uplink_certificate = GetCertificate();
                instance.uplink_connection_time = DateTime.Now;
                // Environment type is stored as the selected list index; see DataToForm.
                Byte isTest = (Byte)ListEnvType.SelectedIndex;
                instance.is_test = isTest;
                instance.uplink_ifsapp_version = DropDownListApplicationsVersion.SelectedItem.Value;

                // A blank password field keeps the stored user and password. The user name is only
                // taken together with a new password, which is encrypted before it is stored.
                if (!String.IsNullOrEmpty(txtPassword.Text))
                {
                    instance.weltador_user = txtUser.Text;
                    instance.weltador_password = EncryptionUtils.EncryptStringWithTASCert(txtPassword.Text);
                }

                if (instance.service_instance_id == 0)
                {
                    svcInstDs.Insert(instance);
                    // Re-read after insert so the session copy holds the stored row, including its
                    // assigned service_instance_id.
                    instance = ProductionStorageUtil.GetServiceInstance(instance.cloud_installation_id);
                    Downloads.SystemAdded(instance.cloud_installation_id);
                    AppManagerBase.Instance.SystemLogger.CreateConfigurationUpdateLogEntry(LogSource.APPLICATIONSERVER, null, String.Format("{0} added a new system '{1}'.", Session["PersonName"], instance.cloud_installation_id));
                }
                else
                {
                    ProductionStorageUtil.SaveServiceInstance(instance);
                    // A rename is logged only when there was an earlier id and it differs from the
                    // new one. A record whose earlier id was empty counts as a plain change.
                    if (!String.IsNullOrEmpty(oldCloudInstallationId) && oldCloudInstallationId != instance.cloud_installation_id)
                    {
                        Downloads.SystemRenamed(oldCloudInstallationId, instance.cloud_installation_id);
                        AppManagerBase.Instance.SystemLogger.CreateConfigurationUpdateLogEntry(LogSource.APPLICATIONSERVER, null, String.Format("{0} renamed the system '{1}' to '{2}'.", Session["PersonName"], oldCloudInstallationId, instance.cloud_installation_id));
                    }
                    else
                    {
                        AppManagerBase.Instance.SystemLogger.CreateConfigurationUpdateLogEntry(LogSource.APPLICATIONSERVER, null, String.Format("{0} changed the configuration of the system '{1}'.", Session["PersonName"], instance.cloud_installation_id));
                    }
                }
                ServiceInstance = instance;
                // Reloads the page in edit mode for the saved system id.
                Response.Redirect("~/ServiceInstanceDetail.aspx?command=edit&system_id=" + instance.cloud_installation_id);
            }
            catch (Exception ex)
            {
                // Joins the exception message with the inner exception's message when there is
                // one, separated by " - ".
                String summary = ex.Message + (ex.InnerException != null ? " - " + ex.InnerException.Message : "");
                String script = String.Format("OkDialog(this, '{0}','{1}');", Resources.UNHANDLED_ERROR_TITLE, HttpUtility.UrlEncode(summary));
                ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
            }
        }

        protected void ButtonCancel_Click(Object sender, EventArgs e)
        {
            Response.Redirect("~/CustomerPortal.aspx");
        }

        /// <summary>
        /// Opens the local machine's personal store read-only and returns the raw DER bytes of the
        /// first certificate whose Subject equals CERT_SUBJECT_NAME without its quotes; returns
        /// null if none matches. Each subject examined is also written to the console.
        /// </summary>
        protected byte[] GetCertificate()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 crnt = enumerator.Current;
                Console.WriteLine(crnt.SubjectName.Name);
                if (crnt.Subject == ServiceInstanceDetail.CERT_SUBJECT_NAME.Substring(1, ServiceInstanceDetail.CERT_SUBJECT_NAME.Length - 2))
                {
                    return crnt.RawData;
                }
            }
            return null;
        }

        protected void DropDownListApplicationsVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFieldVisibility();
        }

        /// <summary>
        /// Shows the user and password fields, their labels and the password hint only when the
        /// selected version is APPS9 or APPS10; any other value, such as APPS8, hides them. Runs
        /// for new records, after loading a record, and when the version selection changes.
        /// </summary>
        private void UpdateFieldVisibility()
        {
            var param = DropDownListApplicationsVersion.SelectedItem.Value;
            var appsVersions = new string[] { "APPS9", "APPS10" };
            bool isAppsLessThan9 = appsVersions.Contains(DropDownListApplicationsVersion.SelectedItem.Value);

            txtPassword.Visible = lblPasswordInfo.Visible = lblPassword.Visible = txtUser.Visible = lblUser.Visible = isAppsLessThan9;
        }
    }
}
