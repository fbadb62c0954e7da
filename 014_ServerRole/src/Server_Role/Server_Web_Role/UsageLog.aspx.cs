/*
 * Lets a signed-in user choose a system from those in the same service order and a date range,
 * fetch that system's transaction log, and view it in a pageable, sortable grid. The fetched list
 * is kept in session under SESSION_DATA. Binding, paging and sorting all read or rewrite that list
 * rather than querying again. GenExcel exports the same list. The last sort column and direction
 * live in ViewState so repeated clicks on one header toggle the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Weltador.Cloud.AdminDb;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using Weltador.Cloud.Utils;
using Weltador.Cloud.ObjectModel;

namespace JalreLio.WebRole
{
    public class UsageLog : Page
    {
        /// <summary>
        /// Session key shared with GenExcel, which reads the list stored here.
        /// </summary>
        public const string SESSION_DATA = "JalreLio.WebRole.UsageLog";
        /// <summary>
        /// Filled by Populate_Sys_ID from session values.
        /// </summary>
        string SystemID;


        /// <summary>
        /// Created anew on each request in OnLoad on the signed-in path and left null otherwise.
        /// </summary>
        private ServiceInstanceDataSource serviceInstanceDataSource;
        private TransactionLogDataSource transactionLogDataSource;

        // New Page
        protected DropDownList SystemList;
        protected HtmlInputText SvrFrom;
        protected HtmlInputText SvrTo;
        protected Button btn_generate;
        protected ImageButton btn_export;
        protected Label LabelMessage;
        protected GridView GridViewTransactionsLog;

        public System.Collections.Generic.List<Weltador.Cloud.AdminDb.TransactionLogView> LogData
        {
            get { return Session[UsageLog.SESSION_DATA] as System.Collections.Generic.List<Weltador.Cloud.AdminDb.TransactionLogView>; }
            set { Session[UsageLog.SESSION_DATA] = value; }
        }


        //Function to Bind Value
        private void BindGridview()
        {
            // Bind Data
            GridViewTransactionsLog.DataSource = Session[SESSION_DATA];
            GridViewTransactionsLog.DataBind();
            GridViewTransactionsLog.AllowPaging = true;
            GridViewTransactionsLog.AllowSorting = true;

            // Information & Exel button
            LabelMessage.Text = (GridViewTransactionsLog.PageCount == 0 ? "No data found." : "");
            btn_export.Visible = (GridViewTransactionsLog.PageCount > 0);
        }

        // Function to Get Sort Direction Column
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


        //-------------------------------------------------------------------------
        //  Overrides
        //-------------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            Response.Redirect("~/CustomerPortal.aspx");
            if (Session["SessionID"] != null)
            {
                serviceInstanceDataSource = new ServiceInstanceDataSource();
                transactionLogDataSource = new TransactionLogDataSource();
                // The dropdown is empty only on the first load, so later postbacks keep the user's
                // selection and dates instead of resetting them.
                if (SystemList.Items.Count == 0)
                {
                    Populate_Sys_ID();
                    Populate_Default_Dates();
                }
            }
            else
            {
                Response.Redirect("~/SignIn.aspx");
            }
            base.OnLoad(e);
        }

        //-------------------------------------------------------------------------
        //  Private methods
        //-------------------------------------------------------------------------
        protected void Populate_Sys_ID()
        {

            // Prefers SystemID and falls back to InstSysId; if both are null, ToString throws
            // NullReferenceException.
            SystemID = (Session["SystemID"] ?? Session["InstSysId"]).ToString();



            this.SystemList.DataSource = this.serviceInstanceDataSource.AllInstancesInSameServiceOrder(SystemID);
            this.SystemList.DataBind();
        }

        protected void Populate_Default_Dates()
        {
            DateTime now = DateTime.Now;

            SvrTo.Value = now.ToShortDateString();

            // Defaults the From box to 30 days before the To box.
            DateTime before = now.AddDays(-30);
            SvrFrom.Value = before.ToShortDateString();
        }

        protected void Populate_Usage_Log(string system_id, string from, string to)
        {

            // An empty From means no lower bound; both boxes are parsed with the current culture,
            // and unparseable text throws FormatException.
            DateTime f = (from == null || from.Length == 0) ? DateTime.MinValue : DateTime.Parse(from);
            // One day is added so the whole To day is included: a To of day D becomes midnight at
            // the start of day D+1. An empty To means no upper bound.
            DateTime t = (to == null || to.Length == 0) ? DateTime.MaxValue : DateTime.Parse(to).AddDays(1);

            // ToList materializes the query and replaces the session list, which also drops any
            // earlier sort.
            LogData = transactionLogDataSource.SelectForSystem(system_id, f, t).ToList();

            BindGridview();

        }

        // Function To Generate Usage Log Data
        protected void btn_generate_Click(object sender, System.EventArgs e)
        {
            // SelectedItem.ToString() returns the item's Text, which is passed as the system id.
            Populate_Usage_Log(SystemList.SelectedItem.ToString(), SvrFrom.Value, SvrTo.Value);
        }

        // Function for appear next page
        protected void GridView_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            // Changes only the page index, then rebinds from the session list without querying
            // again.
            GridViewTransactionsLog.PageIndex = e.NewPageIndex;
            BindGridview();
        }

        // Function Sort Data
        protected void GridView_Sorting(Object sender, GridViewSortEventArgs e)
        {
            // Retrieve the table from the session object.
            System.Collections.Generic.List<TransactionLogView> transactionLogs = (System.Collections.Generic.List<TransactionLogView>)Session[SESSION_DATA];

            // Sort the data.
            string sortdir = GetSortDirection(e.SortExpression);
            // Unrecognized sort expressions leave the list unchanged, but GetSortDirection has
            // already recorded them in ViewState.
            switch (e.SortExpression)
            {
                case "timestamp":
                    // LINQ ordering is stable, so rows with equal keys keep their previous
                    // relative order.
                    transactionLogs = (sortdir == "DESC" ? transactionLogs.OrderByDescending(item => item.timestamp).ToList() : transactionLogs.OrderBy(item => item.timestamp).ToList()); break;
                case "user_id":
                    transactionLogs = (sortdir == "DESC" ? transactionLogs.OrderByDescending(item => item.user_id).ToList() : transactionLogs.OrderBy(item => item.user_id).ToList()); break;
                case "application_name":
                    transactionLogs = (sortdir == "DESC" ? transactionLogs.OrderByDescending(item => item.application_name).ToList() : transactionLogs.OrderBy(item => item.application_name).ToList()); break;
                case "client_platform":
                    transactionLogs = (sortdir == "DESC" ? transactionLogs.OrderByDescending(item => item.client_platform).ToList() : transactionLogs.OrderBy(item => item.client_platform).ToList()); break;
                case "transaction_desc":
                    transactionLogs = (sortdir == "DESC" ? transactionLogs.OrderByDescending(item => item.transaction_desc).ToList() : transactionLogs.OrderBy(item => item.transaction_desc).ToList()); break;
            }

            // Update the Session object.
            Session[SESSION_DATA] = transactionLogs;

            // Display Data
            this.BindGridview();
        }

        // Function to Create Excel File
        protected void Export_To_Excel(object sender, ImageClickEventArgs e)
        {
            // GenExcel builds the file from the session list, not from these query values, so the
            // download matches the grid's current order.
            Response.Redirect("~/GenExcel.aspx?SystemID=" + SystemList.SelectedItem.ToString() + "&from=" + SvrFrom.Value.ToString() + "&to=" + SvrTo.Value.ToString());
        }
    }
}
