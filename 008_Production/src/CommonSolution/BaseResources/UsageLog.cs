/*
 * Defines the data sent to the cloud as a usage report. UsageLog is a Resource that carries a
 * system ID and a list of UsageLogEntry items. Each entry records one logged call: when it
 * happened, the user, the device and app, the client platform and versions, the resource URL and
 * the transaction ID. UsageLogUploader fills these entries from transaction log rows, one batch at
 * a time.
 */
using System;
using System.Collections.Generic;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.BaseResources
{
    //Copy of TransactionLog2.
    public class UsageLogEntry
    {
        public System.DateTime Timestamp { get; set; }
        public string UserName { get; set; }
        public string AppName { get; set; }
        public string DeviceID { get; set; }
        public string ClientPlatform { get; set; }
        public string Description { get; set; }
        public string AppVersion { get; set; }
        public string PlatformVersion { get; set; }
        public string SystemID { get; set; }
        public string VendorID { get; set; }        // macAddress or iosOpenUDID
        public string ClientVendorID { get; set; }  // advertisingIdentifier
        public string Resource { get; set; }        // The URL called
        public string CloudAppVersion { get; set; }
        public string TransactionID { get; set; }
    }

    //Copy of TransactionLog2.
    public class UsageLog : Resource
    {
        [Field]
        public string SystemID { get; set; }
        [Field]
        public List<UsageLogEntry> Usage { get; set; }
    }
}
