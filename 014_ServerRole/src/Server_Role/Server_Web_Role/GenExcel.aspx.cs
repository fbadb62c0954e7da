/*
 * Streams the usage-log rows held in session as an Excel (.xlsx) download built with EPPlus.
 * OnLoad checks for a signed-in session before base.OnLoad raises Load, so Page_Load only runs for
 * signed-in users. Page_Load then fills a header row and one row per TransactionLogView, sets
 * column widths and styles, and writes the package to the response. The list comes from the
 * session key that UsageLog fills, so the grid's current order is the order exported.
 */
using System;
using Weltador.Cloud.AdminDb;
using System.Web.UI;
using OfficeOpenXml;

namespace JalreLio.WebRole
{
    public class GenExcel : Page
    {
        /// <summary>
        /// Reads the same session slot as UsageLog; `as` yields null if the slot is empty or holds
        /// another type, and LogData.Count would then throw.
        /// </summary>
        public System.Collections.Generic.List<Weltador.Cloud.AdminDb.TransactionLogView> LogData
        {
            get { return Session[UsageLog.SESSION_DATA] as System.Collections.Generic.List<Weltador.Cloud.AdminDb.TransactionLogView>; }
            set { Session[UsageLog.SESSION_DATA] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string system = Request.QueryString["SystemID"];
            this.GenerateExcelFile();
        }

        //-------------------------------------------------------------------------
        //  Overrides
        //-------------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            // Redirecting before base.OnLoad means the Load event, and so Page_Load and the
            // export, is never raised without a session.
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
                return;
            }
            base.OnLoad(e);
        }

        //-------------------------------------------------------------------------
        //  Private methods
        //-------------------------------------------------------------------------

        //---------------------------------------------------------------------------------------
        // Function to Generate Excel File
        protected void GenerateExcelFile()
        {
            // Creating excel package & worksheet
            ExcelPackage pck = new ExcelPackage();
            OfficeOpenXml.ExcelWorksheet ws = pck.Workbook.Worksheets.Add("Usage Log");

            // Creating a header row
            ws.Cells["A1"].Value = "Date";
            ws.Cells["B1"].Value = "User ID";
            ws.Cells["C1"].Value = "Application Name";
            ws.Cells["D1"].Value = "Client Platform";
            ws.Cells["E1"].Value = "Transaction Description";

            // Row 1 holds the headers, so data starts at row 2; with 3 entries rows 2 to 4 are
            // filled and row_no ends at 5.
            int row_no = 2;
            int col_no = 0;

            // Filling rows with data
            for (int i = 0; i < LogData.Count; i++)
            {
                // EPPlus cells are 1-based and col_no++ uses the value before incrementing, so the
                // five fields land in columns 1 to 5 under headers A to E.
                col_no = 1;
                Weltador.Cloud.AdminDb.TransactionLogView row = LogData[i];

                ws.Cells[row_no, col_no++].Value = row.timestamp.ToString();
                ws.Cells[row_no, col_no++].Value = row.user_id;
                ws.Cells[row_no, col_no++].Value = row.application_name;
                ws.Cells[row_no, col_no++].Value = row.client_platform;
                ws.Cells[row_no, col_no++].Value = row.transaction_desc;

                row_no++;
            }

            // Set column widths to adjust to fill data
            ws.Column(1).Width = 25;
            ws.Column(2).Width = 25;
            ws.Column(3).Width = 15;
            ws.Column(4).Width = 15;
            ws.Column(5).Width = 60;

            // Set fixed date format
            ws.Cells[1, 1, row_no, 1].Style.Numberformat.Format = "yyyy-MM-dd hh:mm:ss";

            // Make header bold
            ws.Cells["A1:E1"].Style.Font.Bold = true;

            // Set header content and name
            pck.SaveAs(Response.OutputStream);
            // The filename takes the server's current short date, whose format follows the
            // culture.
            Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AddHeader("content-disposition", "attachment; filename=UsageLog_" + System.DateTime.Now.ToShortDateString() + ".xlsx");

        }
    }
}
