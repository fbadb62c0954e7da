/*
 * Builds an Excel workbook of system log entries, filtered by category, source and date range from
 * the query string, and sends it as a download. OnLoad checks the session before calling
 * base.OnLoad, which raises Load, so Page_Load only runs for signed-in users.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using OfficeOpenXml;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public partial class GenExcelSystemLogs : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            string category = Request.QueryString["category"];
            string source = Request.QueryString["source"];
            string from = Request.QueryString["from"];
            string to = Request.QueryString["to"];
            GenerateExcelFile(category, source, from, to);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
                return;
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// An empty or missing "from" or "to" leaves that end of the range open. A "to" date is
        /// moved forward one day so that the range covers the whole of that day. DateTime.Parse
        /// throws on text it cannot read.
        /// </summary>
        protected void GenerateExcelFile(string category, string source, string from, string to)
        {
            DateTime firstDate = (from != null && from.Length > 0) ? DateTime.Parse(from) : DateTime.MinValue;
            DateTime lastDate = (to != null && to.Length > 0) ? DateTime.Parse(to).AddDays(1) : DateTime.MaxValue;

            ExcelPackage package = new ExcelPackage();
            ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("System Log");

            worksheet.Cells["A1"].Value = "Log Date";
            worksheet.Cells["B1"].Value = "Category";
            worksheet.Cells["C1"].Value = "Source";
            worksheet.Cells["D1"].Value = "Message";

            // Row 1 holds the headers, so data starts at row 2. The column counter returns to 1
            // for each log entry.
            int row = 2;
            int column = 0;
            foreach (var log in AppManagerBase.Instance.SystemLogger.Select(category, source, null, firstDate, lastDate))
            {
                column = 1;
                worksheet.Cells[row, column++].Value = log.LogDate.ToString();
                worksheet.Cells[row, column++].Value = log.Category;
                worksheet.Cells[row, column++].Value = log.Source;
                worksheet.Cells[row, column++].Value = log.Message;
                row++;
            }

            worksheet.Column(1).Width = 25;
            worksheet.Column(2).Width = 25;
            worksheet.Column(3).Width = 25;
            worksheet.Column(4).Width = 100;
            worksheet.Cells[1, 1, row, 1].Style.Numberformat.Format = "yyyy-MM-dd hh:mm:ss";
            worksheet.Cells["A1:D1"].Style.Font.Bold = true;
            package.SaveAs(Response.OutputStream);
            Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            // The file name includes today's date in the server culture's short date format.
            Response.AddHeader("content-disposition", "attachment; filename=SystemLog_" + DateTime.Now.ToShortDateString() + ".xlsx");

        }
    }
    

}
