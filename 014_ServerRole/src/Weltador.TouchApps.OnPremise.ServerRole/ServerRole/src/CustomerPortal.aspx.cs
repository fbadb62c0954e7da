/*
 * Code-behind for the customer portal page, which lists the customer's service instances and
 * manages app versions for them. Page_Load first sends users without a session to sign-in. It then
 * runs an optional "command" request: "enableAppVersion" enables a version and takes over settings
 * from an enabled neighbouring minor version, and "disableAppConfig" disables the version whose
 * identity was left in session. On the first request it also binds the instance grid, shows the
 * cloud connection status and sets the device approval alert. The grid handlers pass the chosen
 * system id to later pages through session keys such as "InstSysId", system_id_to_delete and
 * service_order_id before redirecting.
 */
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Production;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
	/// <summary>
	/// The customer portal for WELTADOR Cloud One-premise cloud
	/// </summary>
	public class CustomerPortal : Page
	{
		/// <summary>
		/// Session key under which the REMOVE command leaves the system id that is waiting for the
		/// user's confirmation.
		/// </summary>
		private const string system_id_to_delete = "system_id_to_delete";
		private const string service_order_id = "service_order_id";

		protected Literal Literal1;
		protected HtmlGenericControl deviceApproval;
		protected HtmlGenericControl deviceAlert;
		protected HtmlGenericControl pendingDeviceApproval;
		protected GridView GridViewDeviceRegister;
		protected ObjectDataSource InstanceAppDeviceRegister;
		protected GridView GridViewServiceOrders;
		protected ObjectDataSource ServiceOrderDataSource;
		protected ScriptManager ScriptManager1;
		protected GridView GridViewInstallData;
		protected ObjectDataSource ServiceInstance;
		protected LinkButton AddServiceInstance;
		protected HtmlGenericControl cloud_connection;
		protected Label LabelRegistrationStatus;
		protected LinkButton ButtonRegister;
		protected HtmlGenericControl app_resource_download;

		/// <summary>
		/// Gets or Sets the Service Order
		/// </summary>
		public ServiceOrder ServiceOrder
		{
			// Kept in session so it survives postbacks and redirects. It is null until the service
			// order grid has bound its first row.
			get { return Session["ServiceOrder"] as ServiceOrder; }
			set { Session["ServiceOrder"] = value; }
		}

		/// <summary>
		/// On page load event handler
		/// </summary>
		/// <param name="sender">The event source</param>
		/// <param name="e">The event arguments</param>
		protected void Page_Load(Object sender, EventArgs e)
		{
			// The one-argument Redirect ends the request, so nothing below runs for a user who has
			// not signed in.
			if (Session["SessionID"] == null)
			{
				Response.Redirect("~/SignIn.aspx");
			}
			string command = WebUtils.GetRequestParam(this, "command");
			if ("enableAppVersion".Equals(command))
			{
				string app_name = WebUtils.GetRequestParam(this, "appName");
				string version  = WebUtils.GetRequestParam(this, "version");
				string systemID = WebUtils.GetRequestParam(this, "systemID");
				// Once the update is done, the browser goes back to the app configuration page of
				// this system with a refresh command.
				var redirectUri = string.Format("AppConfig.aspx?command=refresh&system_id={0}", systemID);

				var iacDataSource = new InstanceAppConfigurationDataSource();
				var theIAC = iacDataSource.Get(app_name, version, systemID);
				var prevMainIAC = iacDataSource.GetPrevEnabledMajorVersion(app_name, version, systemID);
				var prevMinorIAC = iacDataSource.GetPrevEnabledMinorVersion(app_name, version, systemID);
				var succMinorIAC = iacDataSource.GetSuccEnabledMinorVersion(app_name, version, systemID);
				// Only one neighbour is taken over, and an enabled previous minor version wins
				// over a succeeding one. Example: when 2.3 is enabled while 2.2 is enabled, 2.3
				// gets the mandatory_tfa of 2.2, gets its configuration only if 2.3 has none, and
				// 2.2 is then disabled.
				if (prevMinorIAC != null)
				{
					theIAC.enabled = true;
					// A configuration the new version already has is kept.
					theIAC.configuration = theIAC.configuration ?? prevMinorIAC.configuration;
					theIAC.mandatory_tfa = prevMinorIAC.mandatory_tfa; // Use prev minor version, not Type (B) Major version red_text
					iacDataSource.Update(theIAC);

					prevMinorIAC.enabled = false;	// Will be deleted from WELTADOR Cloud in SynchronizeDownlink
					iacDataSource.Update(prevMinorIAC);
				}
				else if (succMinorIAC != null)
				{
					theIAC.enabled = true;
					// Unlike the previous-version case, the successor's configuration replaces
					// whatever the new version had.
					theIAC.configuration = (succMinorIAC.configuration);
					theIAC.mandatory_tfa = succMinorIAC.mandatory_tfa;
					iacDataSource.Update(theIAC);

					succMinorIAC.enabled = false;	// Will be deleted from WELTADOR Cloud in SynchronizeDownlink
					iacDataSource.Update(succMinorIAC);
				}
				else
				{
					// When no minor version next to it is enabled, the version is enabled with its
					// own settings unchanged.
					theIAC.enabled = true;
					iacDataSource.Update(theIAC);
				}

				// NOTE: Enabling an app only has impact on truly enabled app, hence SynchronizeDownlink() is not required here.
				AppManager.UpdateLastUpdateMeta();

				AppManager.Instance.SystemLogger.CreateAppManagementLogEntry(LogSource.WebClient, null, 
					string.Format("{0} enabled application \"{1}\" (version {2}) for system {3}.", 
					Session["PersonName"], app_name, version, systemID)); 

				Response.Redirect(redirectUri);
			}
			else if ("disableAppConfig".Equals(command)) {
				// These values come from session entries left by earlier pages, not from the
				// request.
				string app_name = Session["app_name"].ToString();
				string version  = Session["version"].ToString();
				string systemID = Session["InstSysId"].ToString();
				if (!String.IsNullOrEmpty(app_name) && !String.IsNullOrEmpty(version) &&
						!String.IsNullOrEmpty(systemID))
				{
					var iac_data_source = new InstanceAppConfigurationDataSource();
					var theIAC = iac_data_source.Get(app_name, version, systemID);
					theIAC.enabled = false; // Will be deleted from WELTADOR Cloud in SynchronizeDownlink
					iac_data_source.Update(theIAC);

					var redirectUri = "AppConfig.aspx?system_id=" + systemID;
				    AppManager.UpdateLastUpdateMeta();
          // Only for apps that allow enabling in EE is the cloud also told, through an
          // AppActivation with Active set to false. This step is skipped when the session holds no
          // CloudConnection.
          if (AppManager.Instance.GetApp(app_name, version).CanEnableAppInEE())
          {
            var cloudConn = (Weltador.Cloud.Downlink.Interface.CloudConnection)Session["CloudConnection"];
            if (cloudConn != null)
            {
              cloudConn.Connect();
              var appActivation = new Weltador.Cloud.BaseResources.AppActivation(AppManager.Instance);
              appActivation.AppName = app_name;
              appActivation.AppVersion = version;
              appActivation.SystemId = systemID;
              appActivation.AppSecret = Weltador.Cloud.Base.AppManagerBase.FNDSvrAppSecret;
              appActivation.Active = false;
              cloudConn.Put(appActivation);
            }
          }

          AppManager.Instance.SystemLogger.CreateAppManagementLogEntry(LogSource.WebClient, null, 
						string.Format("{0} disabled application \"{1}\" (version {2}) for system {3}.",
						Session["PersonName"], app_name, version, systemID));
				}
			}

			// The grid, the status and the alert are built only on the first request; postbacks
			// keep what was rendered before.
			if (!IsPostBack) {
				ServiceInstanceDataSource ds = new ServiceInstanceDataSource();
				IEnumerable<ServiceInstance> instances = ds.Select();
				foreach (ServiceInstance instance in instances)
				{
					// Swaps the stored status code for a readable description before display.
					instance.service_instance_status = CloudAdminUtil.GetStatusDescription(instance).ToString();
				}
				GridViewInstallData.DataSource = ds.Select();
				GridViewInstallData.DataBind();
				CloudadminDataSource.ClearContext();

				SetCloudConnectionStatus();

				// The device approval panel needs a SystemID in session; without one it is hidden.
				if (Session["SystemID"] != null)
					setDeviceApprovalAlert();
				else
					deviceApproval.Visible = false;
			}
		}

		private Boolean havePendingDeviceApprovalRequest()
		{
			// Returns true only when the instance exists, its device_approval is not NotUsed and
			// at least one register entry of its service order is PendingApproval.
			ServiceInstance instance = ProductionStorageUtil.GetServiceInstance(Session["SystemID"].ToString());
			if (instance == null)
				return false;
			InstanceAppDeviceRegisterDataSource instanceAppDeviceRegisterDataSource = new InstanceAppDeviceRegisterDataSource();
			IEnumerable<InstanceAppDeviceRegister> app_device_register = instanceAppDeviceRegisterDataSource.SelectForCustomer(instance.service_order_id).Where(device => device.status == DeviceApprovalStatus.PendingApproval.ToString());
			if (instance != null)
				if (instance.device_approval != DeviceApprovalUsage.NotUsed.ToString())
					return app_device_register.Count() > 0;
				
			return false;
		}

		private void setDeviceApprovalAlert()
		{
			string message = "";
			// With pending requests the alert HTML is filled in; otherwise the whole panel is
			// hidden.
			if (havePendingDeviceApprovalRequest())
			{

				message += "<img src=\"/images/alert.png\" alt=\"Alert\" height=\"42\" width=\"42\">";
				message += "<p style=\"margin-left:2%;color:white;\"> New Devices to be Approved for these systems.</p>";
				deviceAlert.InnerHtml = message;

			}
			else deviceApproval.Visible = false;

		}

		protected void GridViewDeviceRegister_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				// The first cell comes bound with a numeric service instance id. It is replaced by
				// the cloud_installation_id, and the row becomes clickable and opens
				// DeviceApproval for that system.
				var array = e.Row.Cells[0].Text;
				int my_int = Convert.ToInt32(array);
				ServiceInstanceDataSource serviceInstanceDataSource = new ServiceInstanceDataSource();
				ServiceInstance serviceinstance = serviceInstanceDataSource.Get(my_int);
				e.Row.Cells[0].Text = serviceinstance.cloud_installation_id;
				e.Row.Attributes.Add("class", "rowHover");
				var path = "'DeviceApproval.aspx?systemId=" + serviceinstance.cloud_installation_id + "';";
				e.Row.Attributes.Add("onclick", "location.href=" + path);
				// Instances that do not use device approval stay bound but are not shown.
				if (serviceinstance.device_approval == DeviceApprovalUsage.NotUsed.ToString())
				{
					e.Row.Visible = false;
				}
			}
		}

		private void SetCloudConnectionStatus()
		{
			// There are three outcomes: no registered system, an error message from the remote
			// status check, or a connection. The download link is shown only in the last case.
			if (string.IsNullOrEmpty(AppResourceDownloader.CloudConnectionSystemID))
			{
				LabelRegistrationStatus.Text = Properties.Resources.NO_SYSTEM_REGISTERED;
				app_resource_download.Visible = false;
			}
			else
			{
				string status_message = string.Empty;
				AppResourceDownloader.GetRemoteCloudInstanceStatus(out status_message);
				if (!string.IsNullOrEmpty(status_message))
				{
					LabelRegistrationStatus.Text = status_message;
					app_resource_download.Visible = false;
				}
				else
				{
					// A connection is tried only when none exists yet; if connecting reports a
					// message, that message is shown and the method stops.
					if (!AppResourceDownloader.Connected)
					{
						AppResourceDownloader.ConnectToCloud(out status_message);
						if (!string.IsNullOrEmpty(status_message))
						{
							LabelRegistrationStatus.Text = status_message;
							app_resource_download.Visible = false;
							return;
						}
					}
					app_resource_download.Visible = true;
					LabelRegistrationStatus.Text = "Connected.";
				}
			}

		}

		/// <summary>
		/// Matches a column by its SortExpression, not by header text, and returns -1 when no
		/// column matches.
		/// </summary>
		private Int32 GetColumnIndex(GridView gridView, string column_name)
		{
			for (int ii = 0; ii < gridView.Columns.Count; ii++)
			{
				if (gridView.Columns[ii].SortExpression.Equals(column_name))
				{
					return ii;
				}
			}
			return -1;
		}

		protected void GridViewInstallData_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			// CommandArgument holds the index of the clicked row among the grid's current rows.
			int row_index = Convert.ToInt32(e.CommandArgument);
			GridViewRow row = GridViewInstallData.Rows[row_index];

			if (e.CommandName.Equals("CONFIG"))
			{
				string system_id = row.Cells[GetColumnIndex(GridViewInstallData, "cloud_installation_id")].Text;
				string redirectUri = "AppConfig.aspx?system_id=" + system_id;
				// InstSysId is read later as the system whose app configuration is being edited,
				// for example by the disableAppConfig command.
				Session["InstSysId"] = system_id;
				Response.Redirect(redirectUri);
			}
			else if (e.CommandName.Equals("EDIT"))
			{
				string system_id = row.Cells[GetColumnIndex(GridViewInstallData, "cloud_installation_id")].Text;
				ServiceInstanceDataSource ds = new ServiceInstanceDataSource();
				// The full instance goes into session so the detail page can edit it.
				Session["ServiceInstance"] = ProductionStorageUtil.GetServiceInstance(system_id);

				string redirectUri = "ServiceInstanceDetail.aspx?command=edit&system_id=" + system_id;
				Session["InstSysId"] = system_id;
				Response.Redirect(redirectUri);
			}
			else if (e.CommandName.Equals("REMOVE"))
			{
				string system_id = row.Cells[GetColumnIndex(GridViewInstallData, "cloud_installation_id")].Text;
				ServiceInstanceDataSource ds = new ServiceInstanceDataSource();
				ServiceInstance inst = ds.Get(system_id);

				// Nothing is deleted here. The user is shown a confirmation dialog and the system
				// id is kept under system_id_to_delete, with a warning added when the system is
				// registering with or connected to the cloud.
				var message = "Are you sure you want to delete the System: " + system_id + " ?";
				var inUse = CloudAdminUtil.GetStatus(inst);
				if (inUse == CloudAdminUtil.ServiceInstanceStatus.RegPending ||
					inUse == CloudAdminUtil.ServiceInstanceStatus.Connected)
				{
					message = message + " It is used to communicate with WELTADOR Cloud.";
				}

				String cs = "ConfirmDialog(this, 'Customer Portal','" + message + "','" + "');"; // ';': Mono's ScriptManager joins the startup scripts without one
				ScriptManager.RegisterStartupScript(this, typeof(Page), "showMessages", cs, true);
				Session[system_id_to_delete] = system_id;
			}
		}

		protected void AddServiceInstance_Click(System.Object sender, System.EventArgs e)
		{
			var serviceOrder = ServiceOrder;
			// Takes the order from the session-backed property and passes its id to the page that
			// creates a new instance.
			Session[service_order_id] = ServiceOrder.service_order_id;
			string redirectUri = "ServiceInstanceDetail.aspx?command=new";
			Response.Redirect(redirectUri);
		}

		protected void ButtonCloudConnectionRegistration_Click(System.Object sender, System.EventArgs e)
		{
			string redirectUri = "CloudConnectionRegistration.aspx";
			Response.Redirect(redirectUri);
		}

		protected void ButtonAppResourceDownload_Click(System.Object sender, System.EventArgs e)
		{
			string redirectUri = "AppResourceDownload.aspx";
			Response.Redirect(redirectUri);
		}

		protected void GridViewServiceOrders_RowDataBound(object sender, GridViewRowEventArgs e) {
      // The first data row (index 0) sets the current service order; header and footer rows have
      // index -1 and are skipped.
      if (e.Row.RowIndex == 0)
      {
        ServiceOrder = e.Row.DataItem as ServiceOrder;
        Session[service_order_id] = ServiceOrder.service_order_id;
      }
		}

		protected void GridViewInstallData_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			// The system of the first listed instance becomes the default InstSysId until the user
			// picks another row.
			if (e.Row.RowIndex == 0)
			{
				ServiceInstance inst = e.Row.DataItem as ServiceInstance;
				Session["InstSysId"] = inst.cloud_installation_id;
			}
		}
	}
}
