/*
 * Activates the calling device and then the calling app on it through two server calls in a row on
 * the ManageDeviceApp interface, and returns this resource as a one-item list. The first call
 * sends device details taken from client info and from the Brand and Model fields. The device id
 * it answers with, if any, is stored in DeviceId and passed to the second call, which also wraps
 * the first request row with the app name and version. A DEVICE_ID in the second response replaces
 * DeviceId again and writes a client access log entry.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Fnd.Data;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.AppBase
{
    public abstract class DeviceAppActivation : ObjectModel.Resource
    {
        [FieldAttribute("carrier", IgnoreInResult = true)]
        public String Carrier { get; set; }

        [FieldAttribute("brand", IgnoreInResult = true)]
        public String Brand { get; set; }

        [FieldAttribute("model", IgnoreInResult = true)]
        public String Model { get; set; }

        [FieldAttribute("client_runtime", IgnoreInResult = true)]
        public String ClientRuntime { get; set; }

        [FieldAttribute("client_db", IgnoreInResult = true)]
        public String ClientDb { get; set; }

        [FieldAttribute("device_id")]
        public String DeviceId { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            // Both lookups run before any server call, so a resource with no App makes
            // GetAppVersion throw before the device is activated.
            String appName = MobileMessageBase.GetAppName(this); String appVersion = MobileMessageBase.GetAppVersion(this);
            FndDataRow requestBody = new FndDataRow("DEVICE_ACTIVATION_INFO");
            requestBody.Add("CLOUD_FW_VERSION", new FndIntegerAttribute(5));
            requestBody.Add("IDENTIFIER", new FndTextAttribute(this.ClientInfo.ApplicationId));
            requestBody.Add("PLATFORM", new FndTextAttribute(this.ClientInfo.OS));
            // string.Format turns a null part into an empty string, so Brand "Acme" with Model
            // null gives "Acme " with a trailing space.
            requestBody.Add("DESCRIPTION", new FndTextAttribute(string.Format("{0} {1}", Brand, Model)));
            requestBody.Add("OS", new FndTextAttribute(string.Format("{0} {1}", ClientInfo.OS, ClientInfo.OSversion)));
            ServerActivity serverActivity = new ServerActivity("Activation");
            serverActivity.Interface = "ManageDeviceApp";
            serverActivity.Operation = "ActivateDevice";
            serverActivity.RequestBody = requestBody;
            serverActivity = (ServerActivity)ExecuteServerCall(serverActivity);

            ResourceList resourceList = new ResourceList();
            // When the response has no DEVICE_ID, DeviceId keeps its earlier value, and that value
            // is what the second call sends.
            if (serverActivity.ResponseBody.GetValue("DEVICE_ID") != null)
            {
                DeviceId = serverActivity.ResponseBody.GetValue("DEVICE_ID").ToString();
            }

            FndDataRow activationInfoRow = new FndDataRow("APPLICATION_ACTIVATION_INFO");
            activationInfoRow.Add("APP_NAME", new FndTextAttribute(appName));
            activationInfoRow.Add("APP_VERSION", new FndTextAttribute(appVersion));
            activationInfoRow.Add("DEVICE_ID", new FndTextAttribute(DeviceId));
            // The row sent in the first call is embedded here as DEVICE_INFO, so both calls
            // describe the device the same way.
            activationInfoRow.Add("DEVICE_INFO", new FndAggregateAttribute(requestBody));


            serverActivity = new ServerActivity("DeviceAppActivation");
            serverActivity.Interface = "ManageDeviceApp";
            serverActivity.Operation = "ActivateDeviceApplication";
            serverActivity.RequestBody = activationInfoRow;
            serverActivity = (ServerActivity)ExecuteServerCall(serverActivity);

            // Only a response that carries DEVICE_ID writes the access log; otherwise the resource
            // is returned without a log entry.
            if (serverActivity.ResponseBody.GetValue("DEVICE_ID") != null)
            {
                DeviceId = serverActivity.ResponseBody.GetValue("DEVICE_ID").ToString();
                AppManagerBase.Instance.SystemLogger.CreateClientAccessLogEntry(String.Format("{0} activated the application \"{1}\" with version \"{2}\" for system \"{3}\" on device \"{4}\".",
                   Username, appName, appVersion, SystemName, DeviceId));
            }
            resourceList.Add(this);
            return resourceList;
        }
    }
}
