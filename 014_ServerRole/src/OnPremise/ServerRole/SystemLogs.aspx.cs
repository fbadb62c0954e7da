/*
 * Lets a signed-in user query the system log by category, source and date range, then page, sort
 * and export the results. The queried rows live in session under SESSION_DATA: a query replaces
 * that list, sorting reorders it and every bind reads it back, so paging follows the latest sort.
 * Sort column and direction live in ViewState. Export hands the current filter values to another
 * page as a query string.
 */
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public class SystemLogs : System.Web.UI.Page
    {
        /// <summary>
        /// Session key for the result list, shared by LogData, binding and sorting.
        /// </summary>
        public const string SESSION_DATA = "JalreLio.WebRole.SystemLogs";

        protected DropDownList CategoryList;
        protected HtmlInputText SvrFrom;
        protected Button Button_View;
        protected Button Button_Export;
        protected DropDownList SourceList;
        protected HtmlInputText SvrTo;
        protected Label LabelMessage;
        protected Label statusMessage;
        protected GridView GridViewSystemLog;

        /// <summary>
        /// Returns null when the session holds nothing or a value of another type.
        /// </summary>
        public List<SystemLogView> LogData
        {
            get { return Session[SESSION_DATA] as List<SystemLogView>; }
            set { Session[SESSION_DATA] = value; }
        }

        /// <summary>
        /// Binds whatever list the session holds. A PageCount of 0 sets the "No data found."
        /// message; any other count clears it.
        /// </summary>
        private void BindGridview()
        {
            GridViewSystemLog.DataSource = Session[SESSION_DATA];
            GridViewSystemLog.DataBind();
            GridViewSystemLog.AllowPaging = true;
            GridViewSystemLog.AllowSorting = true;
            LabelMessage.Text = (GridViewSystemLog.PageCount == 0) ? "No data found." : "";
        }

        /// <summary>
        /// The first sort on a column, or the first after switching columns, gives DESC; repeating
        /// the same column toggles. For example, logdate then logdate gives DESC, then ASC; a third
        /// click sees ASC and returns DESC again. The chosen column and direction are stored for
        /// the next call.
        /// </summary>
        private string GetSortDirection(string column)
        {
            // By default, set the sort direction to descending
            string sortDirection = "DESC";

            // Retrieve the last column that was sorted
            string sortExpression = ViewState["SortExpression"] as string;

            if (sortExpression != null)
            {
                // Check if the same column is being sorted.
                // Otherwise, the default value can be returned
                if(sortExpression == column)
                {
                    string lastDirection = ViewState["SortDirection"] as string;
                    if ((lastDirection != null) && (lastDirection == "DESC"))
                    {
                        sortDirection = "ASC";
                    }
                }
            }

            // Save new values in ViewState
            ViewState["SortDirection"] = sortDirection;
            ViewState["SortExpression"] = column;

            return sortDirection;
        }


        /// <summary>
        /// Lists and dates are filled only on the first GET, so a postback keeps the user's
        /// choices. Users without a session are redirected before base.OnLoad runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (Session["SessionID"] != null)
            {
                if (!IsPostBack)
                {
                    this.PopulateCategoryList();
                    this.PopulateSourceList();
                    this.PopulateDefaultDates();
                }
            }
            else
                Response.Redirect("~/SignIn.aspx");

            base.OnLoad(e);
        }

        private void PopulateCategoryList()
        {
            CategoryList.DataSource = AppManagerBase.Instance.SystemLogger.GetCategoryList();
            CategoryList.DataBind();
        }
        private void PopulateSourceList()
        {
            SourceList.DataSource = AppManagerBase.Instance.SystemLogger.GetSourceList();
            SourceList.DataBind();
        }

        /// <summary>
        /// The default range is the last 30 days ending today, in the server's short date format,
        /// which ParseDateRange has to read back.
        /// </summary>
        private void PopulateDefaultDates()
        {
            DateTime now = DateTime.Now;
            SvrTo.Value = now.ToShortDateString();
            DateTime fromDate = now.AddDays(-30);
            SvrFrom.Value = fromDate.ToShortDateString();
        }

        private void PopulateSystemLog()
        {
            DateTime from, to;
            // A non-null result is an error message, shown in place of new data; the grid keeps
            // whatever it showed before.
            string dateError = WebUtils.ParseDateRange(SvrFrom.Value, SvrTo.Value, out from, out to);
            if (dateError != null)
            {
                LabelMessage.Text = dateError;
                return;
            }
            
            LogData = AppManagerBase.Instance.SystemLogger.Select(CategoryList.SelectedItem.Value, SourceList.SelectedItem.Value, null, from, to).ToList();

            BindGridview();
        }
        protected void Generate_Click(Object sender, EventArgs e)
        {
            PopulateSystemLog();
        }

        protected void GridView_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            // PageIndex is set before rebinding so the grid shows the new page.
            GridViewSystemLog.PageIndex = e.NewPageIndex;
            BindGridview();
        }

        protected void GridView_Sorting(Object sender, GridViewSortEventArgs e)
        {
            

            // Sorts the stored list by the clicked column and writes it back to session, so later
            // page changes keep the order. An unknown column falls back to newest first by
            // LogDate, but its direction is still recorded for that column.
            List<SystemLogView> data = (List<SystemLogView>)Session[SESSION_DATA];
            string sortDirection = GetSortDirection(e.SortExpression);

            switch (e.SortExpression)
            {
                case "logdate":
                    data = (sortDirection == "DESC") ? data.OrderByDescending(item => item.LogDate).ToList(): data.OrderBy(item => item.LogDate).ToList();
                    break;
                case "category":
                    data = (sortDirection == "DESC") ? data.OrderByDescending(item => item.Category).ToList() : data.OrderBy(item => item.Category).ToList();
                    break;
                case "source":
                    data = (sortDirection == "DESC") ? data.OrderByDescending(item => item.Source).ToList() : data.OrderBy(item => item.Source).ToList();
                    break;
                case "message":
                    data = (sortDirection == "DESC") ? data.OrderByDescending(item => item.Message).ToList() : data.OrderBy(item => item.Message).ToList();
                    break;
                default:
                    data = data.OrderByDescending(item => item.LogDate).ToList();
                    break;
            }

            Session[SESSION_DATA] = data;

            BindGridview();        }

        protected void Export_To_Excel(Object sender, EventArgs e)
        {
            // Passes the current selections and the raw date text as query parameters to the
            // export page.
            Response.Redirect(string.Format("~/GenExcelSystemLogs.aspx?category={0}&source={1}&from={2}&to={3}",
                                                CategoryList.SelectedItem.Value, SourceList.SelectedItem.Value, SvrFrom.Value, SvrTo.Value));
        }
    }
}
