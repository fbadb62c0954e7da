/*
 * Master page that shows the server version and application info from Global on every page. When
 * the session holds a SessionID, it also fills the navigation links, shows the signed-in user and
 * enables sign-out.
 */
using Weltador.Cloud.ObjectModel;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public class JalreLio : System.Web.UI.MasterPage
    {
        protected ContentPlaceHolder HeadContent;
        protected HtmlForm Form1;
        protected Label LabelVersion;
        protected Label lblApplicationInfo;
        protected Literal CustomerPortalLiteral;
        protected Literal UsageLogLiteral;
        protected Literal SystemLogViewLiteral;
        protected LinkButton SignOut;
        protected Literal UserLiteral;
        protected ContentPlaceHolder mainContentPlaceHolder;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both values are static and set in Global.Application_Start.
            LabelVersion.Text = Global.Version;
            lblApplicationInfo.Text = Global.AppliationInfo;

            if (Session["SessionID"] != null)
            {
                // Populate the navigation bar
                CustomerPortalLiteral.Text = " | <a href=\"CustomerPortal.aspx\">Customer Portal</a>";
                UsageLogLiteral.Text = " | <a href=\"UsageLog.aspx\">Usage Log</a>";
                SystemLogViewLiteral.Text = " | <a href=\"SystemLogs.aspx\">System Log</a>";

                string systemID = (Session["SystemID"] != null) ? Session["SystemID"].ToString() : null;
                // Shown as PersonName@SystemID, or just PersonName when the session has no system,
                // HTML-encoded as one string.
                UserLiteral.Text = HttpUtility.HtmlEncode(Session["PersonName"].ToString() + (!string.IsNullOrEmpty(systemID) ? "@" + systemID : ""));
                SignOut.Visible = true;
            }
            else
            {
                // Clear the navigation bar
                CustomerPortalLiteral.Text = null;
                // Only the portal link is cleared here; the other literals keep what the markup
                // sets.
                SignOut.Visible = false;
            }

        }

        /// <summary>
        /// Abandons the session so SessionID is gone on the next request, then sends the user to
        /// the sign-in page.
        /// </summary>
        protected void SignOut_Click(object sender, EventArgs e)
        {
            Session.Abandon();
            Response.Redirect("~/SignIn.aspx");            
        }
    }
}
