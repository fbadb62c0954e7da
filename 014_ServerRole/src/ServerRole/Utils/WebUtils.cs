using System;
using System.Web.UI;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public static class WebUtils
    {
        public static String GetRequestParam(this Page page, String name)
        {
            if (page.Request[name] == null)
                return String.Empty;

            return page.Request[name].ToString();
        }
    }
}
