/*
 * Declares an abstract writable entity for client profile settings, with a text value and a binary
 * value plus its type, keyed by section and entry. Its Entity attribute sets scheduled daily
 * delivery and groups transactions by the two key columns. Each setter stores the value and
 * reports its column name to MarkAsModified.
 */
using System;

using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.AppBase
{
    [Entity("ClientProfileValue", "Client_Profile_Value", "ManageDeviceApp", PackageName = "CLIENT_PROFILE_VALUE_API", WriteEnabled = true, TransactionGrouping = "ClientProfileValue:@PROFILE_SECTION@-@PROFILE_ENTRY@", SystemEntity = true, DeliveryMethod = EntityAttribute.DeliveryType.Schedule, DefaultSchedule = "DAILY AT 23:00")]
    [ClientFeature("EnableLayoutDesigner")]
    public abstract class ClientProfileValue : DynamicEntityResource
    {
        private String mProfileSection;
        /// <summary>
        /// Section and entry together form the composite key, and they are the two columns named in
        /// the TransactionGrouping template above.
        /// </summary>
        [Field("PROFILE_SECTION", Key = true)]
        public String profile_section
        {
            get { return mProfileSection; }
            // The column is reported as modified on every assignment, even when the new value
            // equals the old one.
            set { mProfileSection = value; MarkAsModified("PROFILE_SECTION"); }
        }

        private String mProfileEntry;
        [Field("PROFILE_ENTRY", Key = true)]
        public String profile_entry
        {
            get { return mProfileEntry; }
            set { mProfileEntry = value; MarkAsModified("PROFILE_ENTRY"); }
        }

        private String mProfileValue;
        [Field("PROFILE_VALUE")]
        public String profile_value
        {
            get { return mProfileValue; }
            set { mProfileValue = value; MarkAsModified("PROFILE_VALUE"); }
        }

        private String mProfileBinaryValue;
        /// <summary>
        /// The binary value is held as a String, with its kind given separately in
        /// BINARY_VALUE_TYPE.
        /// </summary>
        [Field("PROFILE_BINARY_VALUE")]
        public String profile_binary_Value
        {
            get { return mProfileBinaryValue; }
            set { mProfileBinaryValue = value; MarkAsModified("PROFILE_BINARY_VALUE"); }
        }

        private String mBinaryValueType;
        [Field("BINARY_VALUE_TYPE")]
        public String binary_value_type
        {
            get { return mBinaryValueType; }
            set { mBinaryValueType = value; MarkAsModified("BINARY_VALUE_TYPE"); }
        }
    }
}
