using System;
using System.Web;

namespace Weltador.Cloud.AdminDb
{
   /// <summary>
   /// Provides extension methods.
   /// </summary>
   public static class InstanceAppDeviceRegisterExt
   {
      /// <summary>
      /// Returns a cache key for the specified object.
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      public static string FormatCacheKey(this InstanceAppDeviceRegister item)
      {
         // Keys must stay in step with the four-part lookup in Get, e.g. instance 7, app "a",
         // device "d", user "u" gives "7^a^d^u".
         return string.Format("{0}^{1}^{2}^{3}", item.service_instance_id, item.app_name, item.device_id, item.user_id);
      }

      /// <summary>
      /// provides the application device approval status 
      /// </summary>
      /// <param name="instanceAppDeviceRegister"></param>
      /// <returns></returns>
      public static DeviceApprovalStatus GetApprovalStatus(this InstanceAppDeviceRegister instanceAppDeviceRegister)
      {
         DeviceApprovalStatus approvalStatus = DeviceApprovalStatus.Unknown;
         if (instanceAppDeviceRegister != null)
         {
            // This parse is case-sensitive. On failure TryParse sets approvalStatus to the enum's
            // zero value, so Unknown is kept for certain only for a null record.
            Enum.TryParse<DeviceApprovalStatus>(instanceAppDeviceRegister.status, out approvalStatus);
         }
         return approvalStatus;
      }
   }
}
