/*
 * Backs a page whose load handler does nothing, so the page shows only what its markup declares,
 * including Literal1.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using Weltador.Cloud.Base;

namespace JalreLio.WebRole
{
    public class Home : System.Web.UI.Page
    {
        protected Literal Literal1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
