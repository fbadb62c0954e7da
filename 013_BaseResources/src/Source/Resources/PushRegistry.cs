/*
 * Registers or unregisters a device for push notifications. Put passes the registration id and PNS
 * handle to the app's push client and copies back the registration id, expiry and a freshly
 * generated tag. It then reports the device, app and tag to the server through the ManageDeviceApp
 * interface. Whether it enables or disables rests only on whether PnsHandle is empty.
 */
using System;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Utils;
using Weltador.Fnd.Data;
using Weltador.Cloud.BaseResources.Properties;

namespace Weltador.Cloud.BaseResources
{
   public class PushRegistry : Resource
   {
      /// <summary>
      /// Supplied through the constructor, which rejects null, so Put uses it without a check.
      /// </summary>
      AppManagerBase m_appManager;

      [Field]
      public string DeviceId { get; set; }

      [Field]
      public string RegistrationId { get; set; }

      [Field]
      public string PnsHandle { get; set; }

      [Field]
      public DateTime? ExpirationTime { get; set; }

      [Field]
      public string Tag { get; set; }

      public override ResourceList Put()
      {
         // With both RegistrationId and PnsHandle empty, nothing is registered or sent, and the
         // resource is returned as it came in.
         if (!String.IsNullOrEmpty(RegistrationId) || !String.IsNullOrEmpty(PnsHandle))
         {
            App app;
            var pushClient = m_appManager.GetPushClient(ClientInfo, SystemName, out app);

            // Format "N" gives 32 hex digits with no hyphens, and a new tag is made on every call
            // that gets this far.
            var registryTag = Guid.NewGuid().ToString("N");

            var pushRegistry = pushClient.RegisterPnsHandle(RegistrationId, PnsHandle, ClientInfo.OS, registryTag);

            // When the push client returns null, RegistrationId, ExpirationTime and Tag keep their
            // incoming values, so TAG is sent only if the caller supplied one.
            if (pushRegistry != null)
            {
               RegistrationId = pushRegistry.RegistrationId;
               ExpirationTime = pushRegistry.ExpirationTime;
               Tag = registryTag;
            }

            FndDataRow data = new FndDataRow();
            data.Add("DEVICE_ID", new FndTextAttribute(DeviceId));
            var appName = app.Name;
            data.Add("APP_NAME", new FndTextAttribute(appName));
            // Only major and minor are sent; for example Major 3 and Minor 1 give "3.1".
            data.Add("APP_VERSION", new FndTextAttribute(String.Format("{0}.{1}", app.Major, app.Minor)));
            if(!String.IsNullOrEmpty(Tag))
               data.Add("TAG", new FndTextAttribute(Tag));
            if (!String.IsNullOrEmpty(PnsHandle))
            {
               if(ExpirationTime.HasValue)
                  data.Add("VALID_TO", new FndTimeStampAttribute(ExpirationTime.Value));
            }
            
            var call = new ServerActivity("ManagePushNotifications");
            call.Interface = "ManageDeviceApp";
            // For example, RegistrationId "r1" with an empty PnsHandle calls
            // DisablePushNotifications, and VALID_TO is then never added to the request.
            call.Operation = String.IsNullOrEmpty(PnsHandle) ? "DisablePushNotifications" : "EnablePushNotifications";
            call.RequestBody = data;

            ExecuteServerCall(call);
         }

         return new ResourceList(this);
      }

      public PushRegistry(AppManagerBase appManager)
      {
         if (appManager == null)
            throw new ArgumentNullException("appManager");

         m_appManager = appManager;
      }

   }

}
