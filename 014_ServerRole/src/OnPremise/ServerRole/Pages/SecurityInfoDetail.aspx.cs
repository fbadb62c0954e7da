/*
 * Builds a read-only report of the security objects one application version needs, for a signed-in
 * user. Page_Load reads the application name, version and system id from the query string. It
 * redirects away when any of these is missing or the application is not found. It then derives the
 * system's application version from its service record. Finally it emits six boxed sections:
 * mandatory and optional views, methods and activities. AddSecurityObjectInfo fills each section
 * and reads that derived version from a field, so it must run only after Page_Load has set it.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;

namespace JalreLio.WebRole
{
    public class SecurityInfoDetail : System.Web.UI.Page
    {
        private string appName;
        private string version;
        private string systemId;
        private App app;
        private ApplicationVersion applicationVersion;

        protected Literal ltrlTitle;
        protected PlaceHolder SecurityInfoPlaceHolder;

        /// <summary>
        /// Appends one table to ph: a header row, then one row for each attribute of the given type
        /// and mandatory flag that is linked to applicationVersion. The header row is always added,
        /// so a section with no matches still shows an empty table with its headings.
        /// </summary>
        private void AddSecurityObjectInfo(PlaceHolder ph, App app, SecurityObjectType sot, bool mandatory)
        {
            Table table = new Table();
            TableHeaderRow headerRow = new TableHeaderRow();
            headerRow.CssClass = "tableHeader";
            TableHeaderCell headerCol1 = new TableHeaderCell();
            headerCol1.Text = "Object Name";
            TableHeaderCell headerCol2 = new TableHeaderCell();
            headerCol2.Text = "Grant Info";
            headerRow.Cells.Add(headerCol1);
            headerRow.Cells.Add(headerCol2);
            table.Rows.Add(headerRow);

            foreach (SecurityObjectAttribute secObjAttr in app.SecurityObjectAttributes.Where(mv => mv.ObjectType == sot && mv.Mandatory == mandatory))
            {
                // Attributes not tied to the system's application version are skipped, so the same
                // app can list different objects for different systems.
                if (secObjAttr.ApplicationVersions.Contains(applicationVersion))
                {
                    TableRow row = new TableRow();
                    TableCell c1 = new TableCell();
                    TableCell c2 = new TableCell();

                    // View names are upper-cased for display, so my_view becomes MY_VIEW; methods
                    // and activities keep their stored case.
                    c1.Controls.Add(new LiteralControl(secObjAttr.ObjectType != SecurityObjectType.View ? secObjAttr.Name : secObjAttr.Name.ToUpperInvariant()));
                    c2.Controls.Add(new LiteralControl(secObjAttr.GrantInfo));

                    row.Cells.Add(c1);
                    row.Cells.Add(c2);

                    table.Rows.Add(row);
                }
            }
            ph.Controls.Add(table);
        }

        private Label CreateTableLabel(string text)
        {
            return new Label {Text = text , CssClass = "tableLabel"};
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect ends the response, so nothing below runs for a request without a
            // session.
            if (Session["SessionID"] == null)
            {
                Response.Redirect("~/SignIn.aspx");
            }

            System.Collections.Specialized.NameValueCollection queryParams = System.Web.HttpUtility.ParseQueryString(Request.Url.Query);

            appName = queryParams["app_name"];
            version = queryParams["version"];
            systemId = queryParams["system_id"];

            if (string.IsNullOrEmpty(appName) || string.IsNullOrEmpty(version) || string.IsNullOrEmpty(systemId))
            {
                Response.Redirect("~/CustomerPortal.aspx");
            }

            // A null result ends the request with the redirect below, so later code uses app
            // without a null check.
            app = AppManagerBase.Instance.GetApp(appName, version);

            if (app == null)
            {
                Response.Redirect("~/CustomerPortal.aspx");
            }

            ServiceInstance service = new ServiceInstanceDataSource().Get(systemId);
            if (service != null)
            {
                // A missing service or a failed parse leaves applicationVersion at the enum's
                // default instead of throwing, so the page still renders but may list nothing.
                Enum.TryParse(service.uplink_ifsapp_version, out applicationVersion);
            }
            
            ltrlTitle.Text = "Security Info for  " + appName + " " + version;
            // Each section opens a div, adds its label and table, then closes the div; the order
            // of these Add calls is the order in which they render.
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("<div id =\"boxedFrameSecurityInfo\">"));
            SecurityInfoPlaceHolder.Controls.Add(CreateTableLabel("Mandatory Views"));
            AddSecurityObjectInfo(SecurityInfoPlaceHolder, app, SecurityObjectType.View, true);
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("</div>"));

            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("<div id =\"boxedFrameSecurityInfo\">"));
            SecurityInfoPlaceHolder.Controls.Add(CreateTableLabel("Optional Views"));
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("  "));
            AddSecurityObjectInfo(SecurityInfoPlaceHolder, app, SecurityObjectType.View, false);
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("</div>"));

            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("<div id =\"boxedFrameSecurityInfo\">"));
            SecurityInfoPlaceHolder.Controls.Add(CreateTableLabel("Mandatory Methods"));
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("<br>"));
            AddSecurityObjectInfo(SecurityInfoPlaceHolder, app, SecurityObjectType.Method, true);
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("</div>"));

            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("<div id =\"boxedFrameSecurityInfo\">"));
            SecurityInfoPlaceHolder.Controls.Add(CreateTableLabel("Optional Methods"));
            AddSecurityObjectInfo(SecurityInfoPlaceHolder, app, SecurityObjectType.Method, false);
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("</div>"));

            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("<div id =\"boxedFrameSecurityInfo\">"));
            SecurityInfoPlaceHolder.Controls.Add(CreateTableLabel("Mandatory Activities"));
            AddSecurityObjectInfo(SecurityInfoPlaceHolder, app, SecurityObjectType.Activity, true);
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("</div>"));

            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("<div id =\"boxedFrameSecurityInfo\">"));
            SecurityInfoPlaceHolder.Controls.Add(CreateTableLabel("Optional Avtivities"));
            AddSecurityObjectInfo(SecurityInfoPlaceHolder, app, SecurityObjectType.Activity, false);
            SecurityInfoPlaceHolder.Controls.Add(new LiteralControl("</div>"));
        }
    }
}
