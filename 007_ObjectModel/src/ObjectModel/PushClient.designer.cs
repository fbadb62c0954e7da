namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Linq;
    using System.Globalization;
    using System.Runtime.Serialization;
    
    [System.AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class PushClientAttribute : Attribute
    {
        public PushClientAttribute()
        {

        }
    }

    /// <summary>
    /// The push content of the notification object send by the notification server to the target device. The notification should
    /// contain at least badge or alert
    /// </summary>
    [DataContract]
    public class PushContent
    {
        /// <summary>
        /// This value is used to update the badge value on the touch-device
        /// </summary>
        [DataMember(IsRequired = false)]
        public int Badge
        {
            get;
            set;
        }

        /// <summary>
        /// This value is used to present a message on the touch-device in addtion or instead of the badge value.
        /// The text value will be displayed as a text message notification always appearing on the touch device.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Alert
        {
            get;
            set;
        }

    }

    #region Notification

    /// <summary>
    /// The response object of the Notification, contains the number of devices send a message to (failure/success).
    /// </summary>
    [DataContract]
    public class NotificationResult : INotificationResult
    {
        /// <summary>
        /// Return a notification result shaped by type CLOUDSRV.NOTIFICATION_RESULT. This method can be used to convert any object
        /// supporting the INotificationResult interface to CLOUDSRV.NOTIFICATION_RESULT
        /// </summary>
        public static NotificationResult AsNotificationResult(INotificationResult source)
        {
            NotificationResult retVal = null;
            if (source != null)
            {
                //Try to cast object, cast fails if client object doesn't inherit from Notification Result
                retVal = source as NotificationResult;

                if ( retVal == null )
                {
                    //Create the generated object and map values
                    retVal = new NotificationResult() { Failure = source.Failure, Success = source.Success };
                }
            }
            return retVal;
        }

        /// <summary>
        /// Return the number of failed send of notification
        /// </summary>
        [DataMember]
        public long Failure
        {
            get;
            set;
        }

        /// <summary>
        /// Return the number of successfull send of notification
        /// </summary>
        [DataMember]
        public long Success
        {
            get;
            set;
        }

        public override String ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Success: {0} Failure: {1}", this.Success, this.Failure);
        }
    }

    #endregion
}
