using System;
using System.Web.UI;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public static class WebUtils
    {
        /// <summary>
        /// Returns an empty string instead of null when the parameter is absent from every request
        /// collection.
        /// </summary>
        public static String GetRequestParam(this Page page, String name)
        {
            if (page.Request[name] == null)
                return String.Empty;

            return page.Request[name].ToString();
        }

        /// <summary>
        /// Reads the From and To date fields of a log page: an empty field leaves its end open, and To counts
        /// its whole day. Returns the message for a field that is no date, else null.
        /// </summary>
        public static String ParseDateRange(String from, String to, out DateTime fromDate, out DateTime toDate)
        {
            fromDate = DateTime.MinValue;
            toDate = DateTime.MaxValue;
            if (!String.IsNullOrEmpty(from) && !DateTime.TryParse(from, out fromDate))
                return "Invalid From date.";

            if (!String.IsNullOrEmpty(to))
            {
                if (!DateTime.TryParse(to, out toDate))
                    return "Invalid To date.";
                // Moving a To date of day D to midnight starting D + 1 makes it an exclusive upper
                // bound that covers all of D.
                toDate = toDate.AddDays(1);
            }
            return null;
        }
    }
}
