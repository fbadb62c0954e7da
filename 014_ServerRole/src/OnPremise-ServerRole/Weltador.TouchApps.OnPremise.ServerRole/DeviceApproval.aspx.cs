/*
 * Shows a signed-in customer the app device register for one system and lets them approve or
 * reject devices, one at a time or all pending ones at once. OnLoad first checks the session and
 * that the system belongs to the customer and uses device approval. It then binds the grid on
 * every request, using the column and direction saved in ViewState by the Sorting handler.
 * RowDataBound hides rows and relabels the action links from the status text in each row.
 * RowCommand reads those link labels back to decide what to do. The row commands work only because
 * OnLoad has already set the grid's DataSource to a list in on-screen order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltador.Cloud.Base;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Production;
using Weltador.Cloud.Utils;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public partial class DeviceApproval : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected override void OnLoad(EventArgs e)
        {
            // With one argument, Response.Redirect ends the request, so nothing below runs for a
            // visitor without a session.
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
            }

            base.OnLoad(e);

            // The system ID comes only from the query string, so every later check and the page
            // title depend on it.
            string systemID = Request.QueryString["systemID"];
           
            if (systemID == null)
            {
                Response.Redirect("~/CustomerPortal.aspx");

            }

            ServiceInstance serviceInstance =  ProductionStorageUtil.GetServiceInstance(systemID);

            // Three cases send the user back to the portal: the system is unknown, it belongs to
            // another customer's service order, or its device approval setting is NotUsed.
            if ( serviceInstance == null  || serviceInstance.service_order_id != SessionObjects.GetCustomer(this).service_order_id || serviceInstance.device_approval == DeviceApprovalUsage.NotUsed.ToString())
            {
                Response.Redirect("~/CustomerPortal.aspx");
            }

            // On first load the "not approved only" filter starts checked, so only pending devices
            // show until the user clears it.
            if (!IsPostBack)
            {
                notApprovedOnly.Checked = true;

                GridViewDeviceRegister.DataSource = InstanceAppDeviceRegister.Select();
                GridViewDeviceRegister.DataBind();
                titleDeviceRegister.InnerHtml = "<h3>App Device Register for " + systemID + "</h3>";
            }

            // This runs on every request, postbacks included, so GetInstanceAppDeviceRegister can
            // cast DataSource to a list. The grid rows also stay in the order of the last sort.
            GridViewDeviceRegister.DataSource = ApplySavedSort(InstanceAppDeviceRegister.Select().Cast<InstanceAppDeviceRegister>());
            GridViewDeviceRegister.DataBind();

        }

        /// <summary>
        /// Reorders the register by the column and direction that the Sorting handler stored in
        /// ViewState. If no sort has been stored, or the column is not one of the six known keys,
        /// the rows keep their original order. A direction other than "ASC" or "DESC" also leaves
        /// the order unchanged.
        /// </summary>
        private List<InstanceAppDeviceRegister> ApplySavedSort(IEnumerable<InstanceAppDeviceRegister> register)
        {
            string sortExpression = ViewState["SortExpression"] as string;
            string sortDirection = ViewState["SortDirection"] as string;
            Func<InstanceAppDeviceRegister, object> key;
            switch (sortExpression)
            {
                case "user_id": key = d => d.user_id; break;
                case "device_id": key = d => d.device_id; break;
                case "app_name": key = d => d.app_name; break;
                case "client_information": key = d => d.client_information; break;
                case "created": key = d => d.created; break;
                case "status": key = d => d.status; break;
                default: return register.ToList();
            }
            if (sortDirection == "DESC")
            {
                return register.OrderBy(key).ToList();
            }
            if (sortDirection == "ASC")
            {
                return register.OrderByDescending(key).ToList();
            }
            return register.ToList();
        }



        /// <summary>
        /// Runs for each bound row. Cell 5 holds the status text, and cells 6 and 7 hold the
        /// approve and reject link buttons.
        /// </summary>
        protected void GridViewDeviceRegister_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                // With the filter on, rows whose status is not PendingApproval stay bound but are
                // hidden. They still count in the Rows index that RowCommand uses.
                if (notApprovedOnly.Checked)
                {

                    if (e.Row.Cells[5].Text != DeviceApprovalStatus.PendingApproval.ToString())
                    {
                        e.Row.Visible = false;
                    }
                }

                LinkButton cmdApprove = (LinkButton)e.Row.Cells[6].Controls[0];
                LinkButton cmdReject = (LinkButton)e.Row.Cells[7].Controls[0];

                e.Row.Cells[5].Attributes.Add("class", "tableAction");
                e.Row.Cells[6].Attributes.Add("class", "tableAction");






                // Pending rows get both labels. Approved rows get "Reject" on the approve-column
                // link, so a click there rejects them through the label check in RowCommand. Other
                // statuses keep the labels set in the page markup.
                if (e.Row.Cells[5].Text == DeviceApprovalStatus.PendingApproval.ToString())
                {
                    cmdApprove.Text = "Approve";
                    cmdReject.Text = "Reject";

                }
                
                else if (e.Row.Cells[5].Text == DeviceApprovalStatus.Approved.ToString())
                {
                    cmdApprove.Text = "Reject";
                }

            }
        }

        /// <summary>
        /// Rebinding runs RowDataBound again, so row visibility follows the new state of the
        /// checkbox.
        /// </summary>
        protected void OnCheckedChangedMethod(object sender, EventArgs e)
        {
            GridViewDeviceRegister.DataBind();
        }


        /// <summary>
        /// Takes the grid row index as an index into the list that OnLoad bound. Hidden rows keep
        /// their places, so the two indexes line up. This works only because DataSource is a List
        /// at this point.
        /// </summary>
        private InstanceAppDeviceRegister GetInstanceAppDeviceRegister(int index)
        {

            List<InstanceAppDeviceRegister> Register =  (List < InstanceAppDeviceRegister > ) GridViewDeviceRegister.DataSource;

            return Register[index];
        }

        /// <summary>
        /// CommandArgument holds the index of the clicked grid row. It is used to find both the
        /// cell controls and the matching register entry.
        /// </summary>
        protected void GridViewDeviceRegister_RowCommand(object sender, GridViewCommandEventArgs e)
        {


            if (e.CommandName.Equals("APPROVE"))
            {

                int index = Convert.ToInt32(e.CommandArgument);
                GridViewRow currentRow = GridViewDeviceRegister.Rows[index];

                LinkButton link = (LinkButton)currentRow.Cells[6].Controls[0];

                string deviceID = currentRow.Cells[0].Text;
                string userID = currentRow.Cells[1].Text;

               
                InstanceAppDeviceRegister device = GetInstanceAppDeviceRegister(index);

                // The label that RowDataBound set decides the action: "Approve" approves the
                // device, and any other label rejects it.
                if (link.Text == "Approve")
                {

                    link.Text = "Reject";

                    DeviceManager.Approve(device);

                }
                else
                {
                    link.Text = "Approve";
                    DeviceManager.Reject(device);
                }

                // Rebinding refreshes the status column and link labels after DeviceManager
                // changes the entry.
                GridViewDeviceRegister.DataBind();
            }

            // The reject column always rejects, whatever the row's current status.
            if (e.CommandName.Equals("REJECT"))
            {

                int index = Convert.ToInt32(e.CommandArgument);
                GridViewRow currentRow = GridViewDeviceRegister.Rows[index];

                LinkButton link = (LinkButton)currentRow.Cells[7].Controls[0];

                string deviceID = currentRow.Cells[0].Text;
                string userID = currentRow.Cells[1].Text;

              
                InstanceAppDeviceRegister device = GetInstanceAppDeviceRegister(index);

                DeviceManager.Reject(device);

                link.Text = "";
               
                GridViewDeviceRegister.DataBind();
            }

        }

        private void ApproveDevice(string device_id, string user_id)
        {
           
        }

        /// <summary>
        /// Reloads the register straight from storage for this system's service instance instead of
        /// using the grid. Rows hidden by the filter or by sorting are therefore included, and only
        /// entries still PendingApproval are approved.
        /// </summary>
        protected void btnApproveAll_Click(object sender, EventArgs e)
        {


            ServiceInstance serviceInstance = ProductionStorageUtil.GetServiceInstance(Request.QueryString["systemID"]);

            InstanceAppDeviceRegisterDataSource deviceRegister = new InstanceAppDeviceRegisterDataSource();

            List<InstanceAppDeviceRegister> instanceAppDevices = deviceRegister.SelectForInstance(serviceInstance.service_instance_id);


            foreach (InstanceAppDeviceRegister item in instanceAppDevices )
            {
                if (item.status == DeviceApprovalStatus.PendingApproval.ToString())
                {
                    DeviceManager.Approve(item);
                  
                }
            }


            GridViewDeviceRegister.DataBind();

        }
       
        /// <summary>
        /// Handles a header click: resets all header styles, stores the sort column, and toggles
        /// the direction through GetSortDirection. It then orders a fresh register and binds it.
        /// The ViewState values it leaves are what OnLoad reapplies through ApplySavedSort on later
        /// postbacks.
        /// </summary>
        protected void GridViewDeviceRegister_Sorting(object sender, GridViewSortEventArgs e)
        {

            this.setHeaderDefault();

            string sortExpression = e.SortExpression;

            IEnumerable<InstanceAppDeviceRegister> Register = InstanceAppDeviceRegister.Select().Cast<InstanceAppDeviceRegister>();

            if (sortExpression.Equals(userId))
            {
                ViewState["SortExpression"] = "user_id";

                string sortDirection = GetSortDirection("user_id");

                if (sortDirection == "DESC")
                {
                    Register = Register.OrderBy(d => d.user_id).ToList();

                    e.SortDirection = SortDirection.Descending;

                    ViewState["SortDirection"] = "DESC";

                    GridViewDeviceRegister.Columns[0].HeaderStyle.CssClass = "headerDesc";
                }
                else if (sortDirection == "ASC")
                {
                    Register = Register.OrderByDescending(d => d.user_id).ToList();
                    e.SortDirection = SortDirection.Ascending;
                    ViewState["SortDirection"] = "ASC";

                    GridViewDeviceRegister.Columns[0].HeaderStyle.CssClass = "headerAsc";
                }




            }

            if (sortExpression.Equals(deviceId))
            {
                ViewState["SortExpression"] = "device_id";

                string sortDirection = GetSortDirection("device_id");

                if (sortDirection == "DESC")
                {
                    Register = Register.OrderBy(d => d.device_id).ToList();

                    e.SortDirection = SortDirection.Descending;

                    ViewState["SortDirection"] = "DESC";

                    GridViewDeviceRegister.Columns[1].HeaderStyle.CssClass = "headerDesc";
                }
                else if (sortDirection == "ASC")
                {
                    Register = Register.OrderByDescending(d => d.device_id).ToList();
                    e.SortDirection = SortDirection.Ascending;
                    ViewState["SortDirection"] = "ASC";

                    GridViewDeviceRegister.Columns[1].HeaderStyle.CssClass = "headerAsc";
                }




            }

            if (sortExpression.Equals(appName))
            {
                string sortDirection = GetSortDirection("app_name");

                ViewState["SortExpression"] = "app_name";

                if (sortDirection == "DESC")
                {
                    Register = Register.OrderBy(d => d.app_name).ToList();

                    e.SortDirection = SortDirection.Descending;

                    ViewState["SortDirection"] = "DESC";

                    GridViewDeviceRegister.Columns[2].HeaderStyle.CssClass = "headerDesc";
                }
                else if (sortDirection == "ASC")
                {
                    Register = Register.OrderByDescending(d => d.app_name).ToList();
                    e.SortDirection = SortDirection.Ascending;
                    ViewState["SortDirection"] = "ASC";

                    GridViewDeviceRegister.Columns[2].HeaderStyle.CssClass = "headerAsc";
                }




            }

            if (sortExpression.Equals(client_information))
            {
                string sortDirection = GetSortDirection("client_information");

                ViewState["SortExpression"] = "client_information";

                if (sortDirection == "DESC")
                {
                    Register = Register.OrderBy(d => d.client_information).ToList();

                    e.SortDirection = SortDirection.Descending;

                    ViewState["SortDirection"] = "DESC";

                    GridViewDeviceRegister.Columns[2].HeaderStyle.CssClass = "headerDesc";
                }
                else if (sortDirection == "ASC")
                {
                    Register = Register.OrderByDescending(d => d.client_information).ToList();
                    e.SortDirection = SortDirection.Ascending;
                    ViewState["SortDirection"] = "ASC";

                    GridViewDeviceRegister.Columns[2].HeaderStyle.CssClass = "headerAsc";
                }




            }



            if (sortExpression.Equals(created))
            {
                ViewState["SortExpression"] = "created";

                string sortDirection = GetSortDirection("created");

                if (sortDirection == "DESC")
                {
                    Register = Register.OrderBy(d => d.created).ToList();

                    e.SortDirection = SortDirection.Descending;

                    ViewState["SortDirection"] = "DESC";

                    GridViewDeviceRegister.Columns[5].HeaderStyle.CssClass = "headerDesc";

                }
                else if (sortDirection == "ASC")
                {
                    Register = Register.OrderByDescending(d => d.created).ToList();
                    e.SortDirection = SortDirection.Ascending;
                    ViewState["SortDirection"] = "ASC";

                    GridViewDeviceRegister.Columns[5].HeaderStyle.CssClass = "headerAsc";
                }

            }

            if (sortExpression.Equals(status))
            {
                ViewState["SortExpression"] = "status";

                string sortDirection = GetSortDirection("status");

                if (sortDirection == "DESC")
                {
                    Register = Register.OrderBy(d => d.status).ToList();

                    e.SortDirection = SortDirection.Descending;

                    ViewState["SortDirection"] = "DESC";

                    GridViewDeviceRegister.Columns[6].HeaderStyle.CssClass = "headerDesc";
                }
                else if (sortDirection == "ASC")
                {
                    Register = Register.OrderByDescending(d => d.status).ToList();
                    e.SortDirection = SortDirection.Ascending;
                    ViewState["SortDirection"] = "ASC";

                    GridViewDeviceRegister.Columns[6].HeaderStyle.CssClass = "headerAsc";
                }




            }

            // If the clicked column matches none of the six keys, the register is bound in its
            // stored order.
            GridViewDeviceRegister.DataSource = Register;
            GridViewDeviceRegister.DataBind();

          
        }

        /// <summary>
        /// Gives every column the "headerDesc" style first, so only the column being sorted ends up
        /// with the style set by its branch in Sorting.
        /// </summary>
        private void setHeaderDefault()
        {

            for (int i = 0; i < GridViewDeviceRegister.Columns.Count; i++)
            {
                GridViewDeviceRegister.Columns[i].HeaderStyle.CssClass = "headerDesc";
            }
        }


        /// <summary>
        /// Returns "DESC" only when the same column was sorted last time and its saved direction
        /// was "ASC"; otherwise it returns "ASC". It stores the result and the column in ViewState.
        /// Example: saved "status"/"ASC" and column "status" gives "DESC"; calling again with
        /// "status" then gives "ASC".
        /// </summary>
        private string GetSortDirection(string column)
        {
            // By default, set the sort direction to ascending.
            string sortDirection = "ASC";

            // Retrieve the last column that was sorted.
            string sortExpression = ViewState["SortExpression"] as string;

            if (sortExpression != null)
            {
                // Check if the same column is being sorted.
                // Otherwise, the default value can be returned.
                if (sortExpression == column)
                {
                    string lastDirection = ViewState["SortDirection"] as string;
                    if ((lastDirection != null) && (lastDirection == "ASC"))
                    {
                        sortDirection = "DESC";
                    }
                }
            }

            // Save new values in ViewState.
            ViewState["SortDirection"] = sortDirection;
            ViewState["SortExpression"] = column;

            return sortDirection;
        }

        /// <summary>
        /// These hold the sort keys that Sorting compares with e.SortExpression. They are the same
        /// strings that ApplySavedSort switches on.
        /// </summary>
        private string userId = "user_id";
        private string deviceId = "device_id";
        private string appName = "app_name";
        private string created = "created";
        private string status = "status";
        private string client_information = "client_information";
    }  
 
}
