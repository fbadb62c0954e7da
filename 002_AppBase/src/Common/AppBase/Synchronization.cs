/*
 * Asks the server's mobile sync service to start a synchronization for one device. Get sends the
 * request and returns an empty list, so callers get no data back. The request carries the mobile
 * context (device id, app name, app version), the request type and, when set, the named entities.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;
using System.Collections.Generic;

namespace Weltador.Cloud.AppBase
{
   public abstract class Synchronization : ObjectModel.Resource
   {
      public string __device_id { get; set; }
      public RequestType InitRequestType { get; set; }
      public List<string> NamedEntities { get; set; }

      public override ResourceList Get(int pageSize, int page)
      {
         InitSynch();
         return new ResourceList();
      }

      private void InitSynch()
      {
         string request = MobileMessageBase.AttachOperationalParams(this, __device_id, null, "SynchronizeNow", null);

         ServerActivity serverCall = new ServerActivity("SynchronizeNow");
         serverCall.Interface = "MobileSyncService";
         serverCall.Operation = request;

         FndDataRow mobileContext = new FndDataRow("MOBILE_CONTEXT");
         mobileContext.Add("DEVICE_ID", new FndTextAttribute(__device_id));
         mobileContext.Add("APP_NAME", new FndTextAttribute(MobileMessageBase.GetAppName(this)));
         mobileContext.Add("APP_VERSION", new FndTextAttribute(MobileMessageBase.GetAppVersion(this)));

         var bRow = new FndDataRow("MOBILESYNCSERVICE_SYNCNOW");
         var mobileContextParam = new FndAggregateAttribute(mobileContext);

         bRow.Add("MOBILE_CONTEXT", mobileContextParam);
         // The enum member name is sent as text, e.g. BatchAndOnDemand is sent as
         // "BatchAndOnDemand".
         bRow.Add("REQUEST_TYPE", new FndEnumAttribute(InitRequestType.ToString()));
         // When NamedEntities is null, the NAMED_ENTITIES attribute is left out rather than sent
         // empty.
         if (NamedEntities != null)
         {
            bRow.Add("NAMED_ENTITIES", new FndSimpleArrayAttribute(NamedEntities.ToArray()));
         }

         serverCall.RequestBody = bRow;

         // The response is discarded, since starting the sync is the only purpose.
         ExecuteServerCall(serverCall);
      }
   }
}
