/*
 * Starts an initial synchronization for a device. Get sends one SynchronizeNow call to
 * MobileSyncService with a MOBILE_CONTEXT row of device, app name and version and with
 * REQUEST_TYPE Init, then writes a client access log entry and returns an empty list.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.AppBase
{
    public abstract class Initialization : Resource
    {
        public String __device_id { get; set; }
        public bool __partial_update { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            InitSynch();
            return new ResourceList();
        }

        private void InitSynch()
        {
            String appName = MobileMessageBase.GetAppName(this);
            String appVersion = MobileMessageBase.GetAppVersion(this);
            // With no handler, the operation begins with SynchronizeNow and has no activity,
            // method or message id parameters. A null __device_id leaves X-MOB-DEVICE empty.
            String operation = MobileMessageBase.AttachOperationalParams(this, __device_id, null, "SynchronizeNow", null);
            ServerActivity serverActivity = new ServerActivity("SynchronizeNow");
            serverActivity.Interface = "MobileSyncService";
            serverActivity.Operation = operation;

            FndDataRow contextRow = new FndDataRow("MOBILE_CONTEXT");
            contextRow.Add("DEVICE_ID", new FndTextAttribute(__device_id));
            contextRow.Add("APP_NAME", new FndTextAttribute(appName));
            contextRow.Add("APP_VERSION", new FndTextAttribute(appVersion));

            FndDataRow requestBody = new FndDataRow("MOBILESYNCSERVICE_SYNCNOW");
            FndAggregateAttribute contextRowPtr = new FndAggregateAttribute(contextRow);
            requestBody.Add("MOBILE_CONTEXT", contextRowPtr);
            requestBody.Add("REQUEST_TYPE", new FndEnumAttribute(RequestType.Init.ToString()));

            serverActivity.RequestBody = requestBody;
            // The response is not read, and the log entry is written only if the call returns
            // without throwing.
            ExecuteServerCall(serverActivity);
            AppManagerBase.Instance.SystemLogger.CreateClientAccessLogEntry(String.Format("{0} initialzed the application \"{1}\" with version \"{2}\" for system \"{3}\".",
                  Username, appName, appVersion, SystemName));
        }
    }
}
