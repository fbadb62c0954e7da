using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Weltador.Cloud.AdminDb
{
   /// <summary>
   /// Represents the application device register.
   /// </summary>
   public class InstanceAppDeviceRegisterDataSource : CloudadminDataSource
   {
      /// <summary>
      /// Returns the approval request email last sent date
      /// </summary>
      /// <param name="serviceInstanceId"></param>
      /// <returns></returns>
      public DateTime? LastRegistrationMailSent(int serviceInstanceId)
      {
         // The status column holds the enum name as text, so the name is built once here and
         // compared as a string inside the query.
         var strPendingStatus = DeviceApprovalStatus.PendingApproval.ToString();
         // Only rows still pending approval count toward the latest sent date.
         return Context.instance_app_device_register_tab.Where(item => item.service_instance_id == serviceInstanceId && item.status == strPendingStatus).Select(item => item.registration_mail_sent).Max();
      }

      /// <summary>
      /// Returns device records for the instance.
      /// </summary>
      /// <param name="serviceInstanceID"></param>
      /// <returns></returns>
      public List<InstanceAppDeviceRegister> SelectForInstance(int serviceInstanceID)
      {
         // ToList runs the query now, so callers get a finished list rather than a query bound to
         // the context.
         return Context.instance_app_device_register_tab.Where(item => item.service_instance_id == serviceInstanceID).ToList();
      }

      /// <summary>
      /// Returns device records for all systems of the service order (customer).
      /// </summary>
      /// <param name="serviceOrderID"></param>
      /// <returns></returns>
      public IEnumerable<InstanceAppDeviceRegister> SelectForCustomer(int serviceOrderID)
      {
         // The join keeps only device rows whose service instance belongs to this service order.
         return (from item in Context.instance_app_device_register_tab
                 join si in Context.service_instance_tab on item.service_instance_id equals si.service_instance_id
                 where si.service_order_id == serviceOrderID
                 select item).ToList();
      }

      /// <summary>
      /// Returns all instance_app_device_register for the specific system id subscribed by the user
      /// </summary>
      /// <param name="systemID"></param>
      /// <returns></returns>
      public IEnumerable<InstanceAppDeviceRegister> SelectForInstance(string systemID)
      {         
         // Matches on cloud_installation_id, not on service_instance_id, so it can return rows
         // from several instances sharing one installation id.
         var list = (from item in Context.instance_app_device_register_tab
                     join si in Context.service_instance_tab on item.service_instance_id equals si.service_instance_id
                     where si.cloud_installation_id == systemID
                     select item).ToList();

         return list;
      }

      /// <summary>
      /// Returns a device register record.
      /// </summary>
      /// <param name="serviceInstanceID"></param>
      /// <param name="appName"></param>
      /// <param name="deviceID"></param>
      /// <param name="userID"></param>
      /// <returns></returns>
      public InstanceAppDeviceRegister Get(int serviceInstanceID, string appName, string deviceID, string userID)
      {
         // The four values together identify one record, the same four used by FormatCacheKey.
         // Gives null when no row matches.
         return Context.instance_app_device_register_tab.Where(item => item.service_instance_id == serviceInstanceID && item.app_name == appName && item.device_id == deviceID && item.user_id == userID).FirstOrDefault();
      }
   }
}
