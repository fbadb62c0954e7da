/*
 * Describes a device location record (coordinates, time zone, read date, free text, device and
 * user) that is written to the server through the inherited entity save path. Every property
 * setter flags its column as modified, and CreateServerCall stamps the current user and device
 * onto the record before the base class builds the request.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Fnd.Data;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.AppBase
{
   [EntityAttribute("MobileDeviceLocation", "MOBILE_DEVICE_LOCATION", "ManageDeviceApp", PackageName = "MOBILE_DEVICE_LOCATION_API", WriteEnabled = true, DeliveryMethod = EntityAttribute.DeliveryType.OfflineSynchronous, SystemEntity = true, TransactionGrouping= "MobileDeviceLocation:@DEVICE_ID@-@USER_ID@")]
   public abstract class DeviceLocation : DynamicEntityResource
   {
   /// <summary>
   /// Copies the session user and __device_id through the setters before the base builds the call,
   /// so both columns are flagged as modified and go into the request row. The TransactionGrouping
   /// template on the entity names the same two columns.
   /// </summary>
   public override ServerBase CreateServerCall()
   {
      this.user_id = Username;
      this.device_id = __device_id;
      return base.CreateServerCall();
   }

        private string mLongitude;
        [FieldAttribute("LONGITUDE")]
        public string longitude
        {
            get { return mLongitude; }
            // Each setter records its column name, and the base class sends only recorded columns,
            // so a value written straight to the backing field would be left out of the row.
            set
            {
                mLongitude = value;
                MarkAsModified("LONGITUDE");
            }
        }

        private string mLatitude;
        [FieldAttribute("LATITUDE")]
        public string latitude
        {
            get { return mLatitude; }
            set
            {
                mLatitude = value;
                MarkAsModified("LATITUDE");
            }
        }

        private string mTimeZone;
        [FieldAttribute("TIME_ZONE")]
        public string time_zone
        {
            get { return mTimeZone; }
            set
            {
                mTimeZone = value;
                MarkAsModified("TIME_ZONE");
            }
        }

        private DateTime mReadDate;
        [FieldAttribute("READ_DATE")]
        public DateTime read_date
        {
            get { return mReadDate; }
            set
            {
                // DateTime is a value type, so once this setter has run a timestamp is sent even
                // when no date was really assigned.
                mReadDate = value;
                MarkAsModified("READ_DATE");
            }
        }

        private string mInfo;
        [FieldAttribute("INFO")]
        public string info
        {
            get { return mInfo; }
            set
            {
                mInfo = value;
                MarkAsModified("INFO");
            }
        }

        private string mDeviceId;
        [FieldAttribute("DEVICE_ID")]
        public string device_id
        {
            get { return mDeviceId; }
            set
            {
                mDeviceId = value;
                MarkAsModified("DEVICE_ID");
            }
        }

        private string mUserId;
        [FieldAttribute("USER_ID")]
        public string user_id
        {
            get { return mUserId; }
            set
            {
                mUserId = value;
                MarkAsModified("USER_ID");
            }
        }
    }
}
