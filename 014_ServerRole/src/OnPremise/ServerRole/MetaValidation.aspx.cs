/*
 * Shows the metadata validation results held in session under meta_errors as a two-column table of
 * type and message, colour-coded by result type. Users without a session go to sign-in, and a
 * missing result list sends them to the customer portal. When the request carries system_id, a
 * Back link to AppConfig.aspx is added.
 */
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Base;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public class MetaValidation : System.Web.UI.Page
    {
        protected HtmlGenericControl MainContent;
        protected Label tmp;
        protected PlaceHolder AppPlaceHolder;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["SessionID"] == null)
            {
                // Redirect(url) ends the response, so the rest of the load does not run without a
                // session.
                Response.Redirect("~/SignIn.aspx");
            }

            // The cast throws if the session value under this key is not a
            // List<MetaValidationResult>.
            List<MetaValidationResult> results = (List<MetaValidationResult>)Session["meta_errors"];

            if ( results == null )
            {
                Response.Redirect("~/CustomerPortal.aspx");
            }

            string systemId = WebUtils.GetRequestParam(this, "system_id");

            Table t = new Table();
            TableRow headerRow = new TableRow();
            TableCell typeColumn = new TableCell();
            TableCell messageColumn = new TableCell();

            // Header row styling is inline; no stylesheet class is used.
            headerRow.Style.Add("letter-spacing", "2px");
            headerRow.Style.Add("text-transform", "uppercase");
            headerRow.Style.Add("text-align", "left");
            headerRow.Style.Add("background", "#a777ad");
            headerRow.Style.Add("font", "bold 11px  arial,verdana,helvetica,sans-serif");

            typeColumn.Text = "Type";
            typeColumn.Style.Add("padding", "5px");
            typeColumn.Style.Add("color", "#ffffff");

            messageColumn.Text = "Message";
            messageColumn.Style.Add("padding", "5px");
            messageColumn.Style.Add("color", "#ffffff");

            headerRow.Cells.Add(typeColumn);
            headerRow.Cells.Add(messageColumn);
            t.Rows.Add(headerRow);

            if (results != null)
            {
                foreach (MetaValidationResult result in results)
                {
                    TableRow r = new TableRow();
                    TableCell type = new TableCell();
                    TableCell message = new TableCell();

                    type.Style.Add("padding", "5px");

                    // Success is green, WARNING yellow, and every other type red.
                    if (result.Type == ValidationType.Success)
                        type.Style.Add("color", "#74f40f");
                    else if (result.Type == ValidationType.WARNING)
                        type.Style.Add("color", "#ffd700");
                    else
                        type.Style.Add("color", "red");

                    type.Style.Add("font-weight", "bold");
                    // The type cell's text comes from the enum value's ToString.
                    type.Controls.Add(new LiteralControl(result.Type.ToString()));

                    messageColumn.Style.Add("color", "#ffffff");

                    message.Style.Add("padding", "5px");
                    message.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(result.Message)));

                    r.Cells.Add(type);
                    r.Cells.Add(message);

                    t.Rows.Add(r);
                }
            }

            // Added even when the list is empty, leaving only the header row.
            AppPlaceHolder.Controls.Add(t);

            if (!string.IsNullOrEmpty(systemId))
            {
                LinkButton backLink = new LinkButton();
                backLink.Text = "Back";
                backLink.CssClass = "purpleLinkButton";
                // system_id is URL-encoded into the back link's query.
                backLink.PostBackUrl = string.Format("~/AppConfig.aspx?system_id={0}", HttpUtility.UrlEncode(systemId));
                MainContent.Controls.Add(new LiteralControl("<br>"));
                MainContent.Controls.Add(backLink);
            }
        }
    }
}
