/*
 * Holds the fields of one transaction log entry as settable properties with no logic, so whatever
 * fills an instance decides which values must be set.
 */
using System;

namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// To contain Transaciton log data to insert
    /// </summary>
    public class TransactionLog2
    {
        /// <summary>
        /// Stays 0 until assigned.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue if never set.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public string UserName { get; set; }
        public string AppName { get; set; }
        public string DeviceID { get; set; }
        public string ClientPlatform { get; set; }
        public string Description { get; set; }
        public string AppVersion { get; set; }
        public string PlatformVersion { get; set; }
        public string SystemID { get; set; }
        public string VendorID { get; set; }
        public string ClientVendorID { get; set; }
        public string Resource { get; set; }
        public string CloudAppVersion { get; set; }
        /// <summary>
        /// A string, kept separate from the integer ID.
        /// </summary>
        public string TransactionID { get; set; }
    }
}
