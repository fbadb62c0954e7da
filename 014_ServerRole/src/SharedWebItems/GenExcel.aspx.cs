/*
 * Exports the usage-log rows kept in session as an .xlsx download built with OfficeOpenXml. OnLoad
 * sends requests without a "SessionID" session entry to the sign-in page. Otherwise the base load
 * runs Page_Load, which writes one sheet with a bold header row and one row per log entry to the
 * response, marked as a file attachment.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Weltador.Cloud.AdminDb;

namespace Weltador.Cloud.SharedWebItems
{
    public class GenExcel : Page
    {
        /// <summary>
        /// Returns null when the session holds no list; GenerateExcelFile enumerates it, so it must
        /// be set before this page is requested.
        /// </summary>
        public List<TransactionLogView> LogData
        {
            get { return Session["UsageLog"] as List<TransactionLogView>; }
            set { Session["UsageLog"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Page_Load runs only through base.OnLoad, which raises Load, so a request without a
            // session ID never builds the file.
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
            }
            else
            {
                base.OnLoad(e);
            }
        }

        /// <summary>
        /// Generates excel file and outputs to web client
        /// </summary>
        protected void GenerateExcelFile()
        {
            ExcelPackage excelFile = new ExcelPackage();

            ExcelWorksheet timeReportWorkSheet = excelFile.Workbook.Worksheets.Add("Usage Log");

            timeReportWorkSheet.Cells["A1"].Value = "Timestamp";
            timeReportWorkSheet.Cells["B1"].Value = "User";
            timeReportWorkSheet.Cells["C1"].Value = "Application";
            timeReportWorkSheet.Cells["D1"].Value = "Resource Version";
            timeReportWorkSheet.Cells["E1"].Value = "Client Version";
            timeReportWorkSheet.Cells["F1"].Value = "Client Platform";
            timeReportWorkSheet.Cells["G1"].Value = "System ID";
            timeReportWorkSheet.Cells["H1"].Value = "Transaction Description";

            // Row 1 holds the headers, so data starts at row 2. The column counter restarts at 1
            // for each entry, keeping values in the same A to H order as the headers.
            int rowNumber = 2;
            int currentColumn = 1;

            foreach (var entry in LogData)
            {
                currentColumn = 1;

                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.timestamp;
                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.user_id;
                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.application_name;
                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.cloud_application_version;
                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.application_version;
                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.client_platform;
                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.cloud_installation_id;
                timeReportWorkSheet.Cells[rowNumber, currentColumn++].Value = entry.transaction_desc;

                rowNumber++;
            }

            timeReportWorkSheet.Column(1).Width = 25;
            timeReportWorkSheet.Column(2).Width = 25;
            timeReportWorkSheet.Column(3).Width = 15;
            timeReportWorkSheet.Column(4).Width = 15;
            timeReportWorkSheet.Column(5).Width = 15;
            timeReportWorkSheet.Column(6).Width = 15;
            timeReportWorkSheet.Column(7).Width = 25;
            timeReportWorkSheet.Column(8).Width = 60;

            // Formats column A from row 1 to rowNumber, which ends one past the last data row:
            // with 3 entries, data fills rows 2 to 4 and the range is A1:A5.
            timeReportWorkSheet.Cells[1, 1, rowNumber, 1].Style.Numberformat.Format = "yyyy-MM-dd hh:mm:ss";

            // Set bold font on header cells
            timeReportWorkSheet.Cells["A1:H1"].Style.Font.Bold = true;

            // The workbook is written into the output stream first; the content type and
            // attachment header are then set on the same response.
            excelFile.SaveAs(Response.OutputStream);
            Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            // The file name uses today's date in the server culture's short date format.
            Response.AddHeader("content-disposition", "attachment; filename=" +
                "UsageLog_" + DateTime.Now.ToShortDateString() + ".xlsx");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string sysId = Request.QueryString["SystemID"];

            GenerateExcelFile();
        }
    }
}
