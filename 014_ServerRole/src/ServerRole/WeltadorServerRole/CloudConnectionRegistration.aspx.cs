/*
 * Lets a signed-in user register this server with the WELTADOR Cloud or unregister it. Page_Load
 * sends users without a session to the sign-in page and handles a "command=unregister" query
 * parameter by calling Unregister. On the first, non-postback request it calls Populate, which
 * shows either the list of systems to register or the remote status of the one already chosen. The
 * Register button calls AppResourceDownloader.SendRegistration and shows the result in a
 * client-side OkDialog. The Unregister button only shows a confirm dialog; its OK URL reloads this
 * page with command=unregister, and the unregister itself happens in Page_Load.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.Production;
using Weltador.TouchApps.OnPremise.ServerRole.Properties;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Collections.Generic;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public class CloudConnectionRegistration : Page
    {
        /// <summary>
        /// Populate toggles two sets of these controls: TableRegistration with its Register button
        /// when no system is registered, and TableRegistered with its Unregister button when one
        /// is.
        /// </summary>
        protected Table TableRegistered;
        protected TableRow TableRow1;
        protected Label LabelRegistrationStatus;
        protected Table TableRegistration;
        protected DropDownList DropDownListSystems;
        protected Button ButtonRegister;
        protected Button ButtonUnregister;

        /// <summary>
        /// Static page method with session access, so it can also be called from client script; it
        /// rejects callers whose session has no "SessionID" entry.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static string Unregister()
        {
            System.Web.SessionState.HttpSessionState session = System.Web.HttpContext.Current.Session;
            if (session == null || session["SessionID"] == null)
            {
                throw new UnauthorizedAccessException();
            }
            string systemID = AppResourceDownloader.CloudConnectionSystemID;
            ServiceInstance serviceInstance = AppResourceDownloader.CloudConnectionSystem;
            // Clearing the status on the stored instance and saving it is the whole local
            // unregister step; the returned resource text is the message for the caller.
            serviceInstance.service_instance_status = null;
            ProductionStorageUtil.SaveServiceInstance(serviceInstance);
            return Resources.CLOUD_CONNECTION_UNREGISTERED;
        }

        private void Populate()
        {
            string systemID = AppResourceDownloader.CloudConnectionSystemID;
            // Check if we have systems to connect to
            bool registered = !string.IsNullOrEmpty(systemID);
            if (!registered)
            {
                PopulateSystems();
            }
            else
            {
                // Check if we have any pending registration reguest.
                string errorStatus = string.Empty;
                CloudAdminUtil.ServiceInstanceStatus status = AppResourceDownloader.GetRemoteCloudInstanceStatus(out errorStatus);
                // GetCloudInstanceStatus fills this text for pending, unknown and unknown-customer
                // statuses and for any exception, so those cases show its message instead of the
                // switch below.
                if (!string.IsNullOrEmpty(errorStatus))
                {
                    LabelRegistrationStatus.Text = errorStatus;
                }
                else
                {
                    string confirmStatus = string.Empty;
                    // Only RegPending and Connected produce a message here; any other status
                    // leaves the label empty.
                    switch (status)
                    {
                        case CloudAdminUtil.ServiceInstanceStatus.RegPending:
                            confirmStatus = String.Format("The System: '{0}' is pending for registration. ",systemID);
                            break;
                        case CloudAdminUtil.ServiceInstanceStatus.Connected:
                            confirmStatus = String.Format("The System: '{0}' is connected to WELTADOR Cloud. ",systemID);
                            break;
                    }
                    LabelRegistrationStatus.Text = confirmStatus;
                }

            }

            // Register and Unregister controls are mutually exclusive: exactly one of the two
            // tables and one of the two buttons is visible.
            ButtonRegister.Visible = !registered;
            ButtonUnregister.Visible = registered;
            TableRegistration.Visible = !registered;
            TableRegistered.Visible = registered;
        }

        private void PopulateSystems()
        {
            // The dropdown item text is later passed to SendRegistration as the system ID, so the
            // binding must put the system ID in the text.
            List<ServiceInstance> systems = new ServiceInstanceDataSource().Select();
            DropDownListSystems.DataSource = systems;
            DropDownListSystems.DataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the request, so nothing below runs for a
            // user who is not signed in.
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
            }

            string command = WebUtils.GetRequestParam(this, "command");
            // Reached from the confirm dialog's OK URL; this is a plain GET, so IsPostBack is
            // false and Populate below shows the page in its unregistered state.
            if ("unregister".Equals(command))
            {
                Unregister();
            }

            if (!IsPostBack)
            {
                Populate();
            }
        }


        protected void ButtonRegister_Click(object sender, EventArgs e)
        {
            // SelectedItem is the system picked in the list filled by PopulateSystems.
            string selectedSystem = DropDownListSystems.SelectedItem.Text;

            string error = string.Empty;
           
            // On success the OK URL reloads the page with command=registered, which Page_Load does
            // not act on, so it is just a fresh load that shows the new status.
            if (AppResourceDownloader.SendRegistration(selectedSystem, out error))
            {
                string title = Resources.CLOUD_CONNECTION_TITLE;
                string message = "Registration request successfully sent to WELTADOR.";
                string okUrl = "CloudConnectionRegistration.aspx?command=registered";
                string script = "OkDialog(this, '" + title + "','" + message + "','" + okUrl + "');";
                ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
            }
            else
            {
                string title = Resources.CLOUD_CONNECTION_ERROR_TITLE;
                // The message is placed inside a single-quoted JavaScript string, so its single
                // quotes are replaced with double quotes to keep the script literal closed.
                string message = error.Replace('\'','"');
                string script = "OkDialog(this, '" + title + "','" + message + "');";
                ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
            }
        }

        protected void ButtonUnRegister_Click(object sender, EventArgs e)
        {

            string systemID = AppResourceDownloader.CloudConnectionSystemID;

            string confrimMessage = "Are you sure you want unregister the cloud connection ?";

            // Nothing is unregistered here; OK in the dialog navigates to this URL and Page_Load
            // then calls Unregister.
            string okUrl = "CloudConnectionRegistration.aspx?command=unregister";
            string script = "UnregisterConfirmDialog(this, '" + Resources.CLOUD_CONNECTION_TITLE + "','" + confrimMessage + "','" + okUrl + "');";
            ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", script, true);
        }
    }
}
