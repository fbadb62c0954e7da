/*
 * A page that shows transaction log rows for a chosen system and date range in a grid that can be
 * paged and sorted. OnLoad sends users without a session id to sign-in, creates the data sources,
 * and fills the system list and default dates while the list is still empty. The generate button
 * runs PopulateUsageLog, which stores the query result in session under SESSION_DATA and binds it.
 * Paging and sorting reuse that stored list without querying again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.SharedWebItems;
using Weltador.TouchApps.OnPremise.ServerRole;

namespace Weltador.Cloud.SharedWebItems
{
    public class UsageLog : Page
    {
        /// <summary>
        /// Session key for the loaded rows. LogData, BindGridview and GridView_Sorting all read or
        /// write this same entry.
        /// </summary>
        public const string SESSION_DATA = "UsageLog";

        private ServiceInstanceDataSource serviceInstanceDataSource;
        private TransactionLogDataSource transactionLogDataSource;

        protected DropDownList SystemList;
        protected HtmlInputText SvrFrom;
        protected HtmlInputText SvrTo;
        protected Button btn_generate;
        protected ImageButton btn_export;
        protected Label LabelMessage;
        protected GridView GridViewTransactionsLog;

        /// <summary>
        /// Returns null when the session has no SystemID. When it is set, it narrows the system
        /// list to instances in the same service order, and it scopes the unfiltered query to that
        /// order's customer.
        /// </summary>
        private string SystemID
        {
            get
            {
                if (Session["SystemID"] == null) return null;

                return Session["SystemID"].ToString();
            }
        }

        public List<TransactionLogView> LogData
        {
            get { return Session[SESSION_DATA] as List<TransactionLogView>; }
            set { Session[SESSION_DATA] = value; }
        }

        /// <summary>
        /// Binds whatever list is stored in session. PageCount is read after DataBind, so an empty
        /// result gives zero pages, which shows the message and hides the export button.
        /// </summary>
        private void BindGridview()
        {
            GridViewTransactionsLog.DataSource = Session[SESSION_DATA];
            GridViewTransactionsLog.DataBind();

            GridViewTransactionsLog.AllowPaging = true;
            GridViewTransactionsLog.AllowSorting = true;

            LabelMessage.Text = GridViewTransactionsLog.PageCount == 0 ? "No data found." : "";
            btn_export.Visible = GridViewTransactionsLog.PageCount > 0;
        }

        /// <summary>
        /// Returns ASC only when the same column is sorted again and the previous direction was
        /// DESC; otherwise it returns DESC. For example, clicking timestamp three times gives DESC,
        /// ASC, DESC. Switching to user_id starts again at DESC.
        /// </summary>
        private string GetSortDirection(string column)
        {
            // By default, set the sort direction to descending.
            string sortDirection = "DESC";

            // Retrieve the last column that was sorted.
            string sortExpression = ViewState["SortExpression"] as string;

            if (sortExpression != null)
            {
                // Check if the same column is being sorted.
                // Otherwise, the default value can be returned.
                if (sortExpression == column)
                {
                    string lastDirection = ViewState["SortDirection"] as string;
                    if ((lastDirection != null) && (lastDirection == "DESC"))
                    {
                        sortDirection = "ASC";
                    }
                }
            }

            // Save new values in ViewState.
            ViewState["SortDirection"] = sortDirection;
            ViewState["SortExpression"] = column;

            return sortDirection;
        }

        protected void PopulateSystems()
        {
            var systems = string.IsNullOrEmpty(SystemID)
                              ? serviceInstanceDataSource.Select()
                              : serviceInstanceDataSource.AllInstancesInSameServiceOrder(SystemID);
            // Appends a default-constructed instance as an extra entry. It is ordered along with
            // the real instances by cloud_installation_id.
            systems.Add(new ServiceInstance());

            SystemList.DataSource = systems.OrderBy(s => s.cloud_installation_id);
            SystemList.DataBind();
        }

        protected void PopulateDefaultDates()
        {
            // The default range ends today and starts 30 days earlier, in the server's short date
            // format. For example, a To date of the 31st gives a From date of the 1st of the same
            // 31-day month.
            var t2 = DateTime.Now;
            SvrTo.Value = t2.ToShortDateString();
            var t1 = t2.AddDays(-30);
            SvrFrom.Value = t1.ToShortDateString();
        }

        protected void PopulateUsageLog(String system_id, string from, string to)
        {
            DateTime f, t;
            // A non-null result is an error message. It is shown to the user, and the previously
            // stored rows are kept.
            string dateError = WebUtils.ParseDateRange(from, to, out f, out t);
            if (dateError != null)
            {
                LabelMessage.Text = dateError;
                return;
            }

            // An empty system id means no system filter. The query is then limited only by the
            // customer of the session system, or by no customer when the session has no SystemID.
            if (string.IsNullOrEmpty(system_id))
            {
                var serviceInstanceDS = new ServiceInstanceDataSource();
                var serviceOrderDS = new ServiceOrderDataSource();

                var weltador_customer_id = string.IsNullOrEmpty(SystemID)
                                   ? null
                                   : serviceOrderDS.Get(serviceInstanceDS.Get(SystemID).service_order_id).
                                         weltador_customer_id;

                // The query result is copied into a list so that sorting can reorder it and store
                // it back in session.
                LogData = transactionLogDataSource.Select(null, f, t, weltador_customer_id, null).ToList();
            }
            else
                // Filter by a specific system
                LogData = transactionLogDataSource.SelectForSystem(system_id, f, t).ToList();

            BindGridview();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Requests without a SessionID in session are redirected to the sign-in page.
            if (Session["SessionID"] == null) Response.Redirect("~/SignIn.aspx");

            serviceInstanceDataSource = new ServiceInstanceDataSource();
            transactionLogDataSource = new TransactionLogDataSource();

            // Population runs only while the list has no items, so later requests that keep the
            // list do not reset the user's choices.
            if (SystemList.Items.Count == 0)
            {
                PopulateSystems();
                PopulateDefaultDates();
            }

            base.OnLoad(e);
        }

        protected void btn_generate_Click(object sender, EventArgs e)
        {
            // The selected item's text is passed as the system id.
            PopulateUsageLog(SystemList.SelectedItem.ToString(), SvrFrom.Value, SvrTo.Value);
        }

        protected void GridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Rebinding from session changes the page without querying again.
            GridViewTransactionsLog.PageIndex = e.NewPageIndex;
            BindGridview();
        }

        protected void GridView_Sorting(object sender, GridViewSortEventArgs e)
        {
            // The whole stored list is reordered and written back, so later paging keeps the
            // chosen order. An unknown sort expression leaves the order as it was, but
            // GetSortDirection has already recorded the column and direction.
            var dataView = (List<TransactionLogView>)(Session[SESSION_DATA]);
            var sortDirection = GetSortDirection(e.SortExpression);

            switch (e.SortExpression)
            {
                case "timestamp":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.timestamp).ToList()
                            : dataView.OrderBy(item => item.timestamp).ToList();
                    break;
                case "user_id":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.user_id).ToList()
                            : dataView.OrderBy(item => item.user_id).ToList();
                    break;
                case "application_name":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.application_name).ToList()
                            : dataView.OrderBy(item => item.application_name).ToList();
                    break;
                case "cloud_application_version":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.cloud_application_version).ToList()
                            : dataView.OrderBy(item => item.cloud_application_version).ToList();
                    break;
                case "application_version":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.application_version).ToList()
                            : dataView.OrderBy(item => item.application_version).ToList();
                    break;
                case "client_platform":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.client_platform).ToList()
                            : dataView.OrderBy(item => item.client_platform).ToList();
                    break;
                case "cloud_installation_id":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.cloud_installation_id).ToList()
                            : dataView.OrderBy(item => item.cloud_installation_id).ToList();
                    break;
                case "transaction_desc":
                    dataView =
                        (sortDirection == "DESC")
                            ? dataView.OrderByDescending(item => item.transaction_desc).ToList()
                            : dataView.OrderBy(item => item.transaction_desc).ToList();
                    break;
            }

            Session[SESSION_DATA] = dataView;
            BindGridview();
        }

        protected void Export_To_Excel(Object sender, ImageClickEventArgs e)
        {
            // Export is handled by redirecting to a separate page.
            Response.Redirect("~/GenExcel.aspx");
        }
    }
}
