/*
 * Page extension methods that keep the signed-in user's cloud connection and customer service
 * order in session under fixed keys. The getters send the visitor to the sign-in page when their
 * entry is missing. SetCustomer also stores the order's id for later pages.
 */
using System;
using System.Web.UI;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Downlink.Interface;
using Weltador.TouchApps.OnPremise.ServerRole.Properties;

namespace Weltador.TouchApps.OnPremise.ServerRole
{
    public static class SessionObjects
    {
        private const String SESSION_CLOUD_CONNECTION = "CloudConnection";
        private const String SESSION_CUSTOMER = "CUSTOMER";
        internal const String SESSION_SERVICE_ORDER_ID = "SERVICE_ORDER_ID";

        /// <summary>
        /// Response.Redirect with one argument ends the request, so a getter that calls this does
        /// not get to return its null.
        /// </summary>
        private static void DefaultRedirict(this Page page)
        {
            page.Response.Redirect("~/SignIn.aspx");
        }

        internal static CloudConnection GetCloudConnection(this Page page)
        {
            CloudConnection cloudConnection = page.Session[SESSION_CLOUD_CONNECTION] as CloudConnection;
            if (cloudConnection == null)
            {
                page.DefaultRedirict();
            }
            return cloudConnection;
        }

        internal static ServiceOrder GetCustomer(this Page page)
        {
            ServiceOrder customer = page.Session[SESSION_CUSTOMER] as ServiceOrder;
            if (customer == null)
            {
                page.DefaultRedirict();
            }
            return customer;
        }

        /// <summary>
        /// customer must not be null, because its service_order_id is read to fill the second
        /// session entry.
        /// </summary>
        internal static void SetCustomer(this Page page, ServiceOrder customer)
        {
            page.Session[SESSION_CUSTOMER] = customer;
            page.Session[SESSION_SERVICE_ORDER_ID] = customer.service_order_id;
        }

        internal static void SaveCloudConnection(this Page page, CloudConnection cloudConnection)
        {
            page.Session[SESSION_CLOUD_CONNECTION] = cloudConnection;
        }
    }
}
