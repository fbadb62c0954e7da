/*
 * Registers or unregisters a device's push handle. When either RegistrationId or PnsHandle is
 * given, Put obtains a push client for the caller's ClientInfo and registers the handle under a
 * fresh tag. It then records the device with the app name and Major.Minor version through the
 * ManageDeviceApp server activity. With neither value set, the resource is returned untouched.
 */
using Weltador.Cloud.AppBase;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.BaseResources
{
   public class PushRegistry : Resource
   {
      private AppManagerBase m_appManager;
      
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
         if (String.IsNullOrEmpty(RegistrationId) == false || String.IsNullOrEmpty(PnsHandle) == false)
         {
             App app;
             var client = m_appManager.GetPushClient(ClientInfo, SystemName, out app);
             // A new GUID in format "N" (32 hex digits, no hyphens) becomes the tag on every
             // registration, so each call produces a different tag.
             string uid = Guid.NewGuid().ToString("N");
             var nr = client.RegisterPnsHandle(RegistrationId, PnsHandle, ClientInfo.OS, uid);
             // If registration returns nothing, RegistrationId, ExpirationTime and Tag keep their
             // incoming values, and any incoming Tag is still stored.
             if (nr != null)
             {
                 RegistrationId = nr.RegistrationId;
                 ExpirationTime = nr.ExpirationTime;
                 Tag = uid;
             }

             //Store device, appname and appversion connection in database.
             FndDataRow row = new FndDataRow();
             row.Add("DEVICE_ID", new FndTextAttribute(DeviceId));
             var appName = app.Name;
             row.Add("APP_NAME", new FndTextAttribute(appName));
             row.Add("APP_VERSION", new FndTextAttribute(string.Format("{0}.{1}", app.Major, app.Minor)));

             if (!String.IsNullOrEmpty(Tag))
             {
                 row.Add("TAG", new FndTextAttribute(Tag));
             }
             // VALID_TO is written only when a handle is present and an expiration time is known.
             if (!String.IsNullOrEmpty(PnsHandle))
             {
                 if (ExpirationTime != null)
                 {
                     row.Add("VALID_TO", new FndTimeStampAttribute(ExpirationTime.Value));
                 }
             }             

             ServerActivity sa = new ServerActivity("ManagePushNotifications");
             sa.Interface = "ManageDeviceApp";
             // A RegistrationId with an empty PnsHandle switches the device's notifications off; a
             // present handle switches them on.
             sa.Operation = !String.IsNullOrEmpty(PnsHandle) ? "EnablePushNotifications": "DisablePushNotifications";
             sa.RequestBody = row;
             ExecuteServerCall(sa);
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
