/*
 * Sends templated mails about app device registration to the customer's admin contact address.
 * Each method fills a dictionary of placeholder values, then hands a resource template and title
 * to MailHelper together with the address found from the system's service order.
 */
using System.Collections.Generic;

namespace Weltador.Cloud.AdminDb
{
    public class DeviceRegisterMailHandler
    {
        /// <summary>
        /// Reads admin_contact_email from the service order that GetForSystem returns for this
        /// system.
        /// </summary>
        private string GetCustomerAdminContactMail(string systemID)
        {
            ServiceOrderDataSource sods = new ServiceOrderDataSource();
            return sods.GetForSystem(systemID).admin_contact_email;
        }

        public void SendAppDeviceRejectedMail(string systemID, InstanceAppDeviceRegister instanceAppDeviceRegister)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("SystemID", systemID);
            // These keys fill the rejected-mail template; the pending-approval mail supplies only
            // SystemID.
            dic.Add("App", instanceAppDeviceRegister.app_name);
            dic.Add("User", instanceAppDeviceRegister.user_id);
            dic.Add("AppDeviceID", instanceAppDeviceRegister.device_id);

            MailHelper mailHelper = new MailHelper();
            mailHelper.SendMail(Weltador.Cloud.AdminDb.Properties.Resources.AppDeviceRejected, Weltador.Cloud.AdminDb.Properties.Resources.TITLE_APP_DEVICE_REJECTED, dic, GetCustomerAdminContactMail(systemID), null, null);
        }

        public void SendAppDevicePendingApprovalMail(string systemID)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("SystemID", systemID);

            MailHelper mailHelper = new MailHelper();
            mailHelper.SendMail(Weltador.Cloud.AdminDb.Properties.Resources.AppDevicePendingApproval, Weltador.Cloud.AdminDb.Properties.Resources.TITLE_APP_DEVICE_PENDING_APPROVAL, dic, GetCustomerAdminContactMail(systemID), null, null);
        }
    }
}
