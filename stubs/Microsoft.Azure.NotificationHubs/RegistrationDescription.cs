// Stand-in for the registration types of the Azure Notification Hubs client (Microsoft.Azure.NotificationHubs):
// RegistrationDescription and its GCM (Android), APNs (iOS) and WNS (Windows) kinds. A registration ties a device's
// push handle (PNS handle) to a set of tags; the hub gives it its id and expiration time.
using System;
using System.Collections.Generic;

namespace Microsoft.Azure.NotificationHubs
{
    /// <summary>
    /// The push notification service a registration belongs to.
    /// </summary>
    internal enum PushPlatform
    {
        Gcm,
        Apple,
        Windows
    }

    /// <summary>
    /// A device registration of a notification hub.
    /// </summary>
    public abstract class RegistrationDescription
    {
        internal RegistrationDescription(PushPlatform platform, string pnsHandle, IEnumerable<string> tags)
        {
            if (string.IsNullOrEmpty(pnsHandle))
                throw new ArgumentNullException("pnsHandle");

            Platform = platform;
            PnsHandle = pnsHandle;
            Tags = tags == null ? new HashSet<string>(StringComparer.Ordinal) : new HashSet<string>(tags, StringComparer.Ordinal);
        }

        /// <summary>
        /// The id the hub gave the registration (set by the hub only).
        /// </summary>
        public string RegistrationId { get; internal set; }

        /// <summary>
        /// When the hub drops the registration (set by the hub only).
        /// </summary>
        public DateTime? ExpirationTime { get; internal set; }

        internal PushPlatform Platform { get; private set; }

        internal string PnsHandle { get; private set; }

        /// <summary>
        /// Internal here, unlike the Notification Hubs client, where Tags is a public settable set.
        /// </summary>
        internal ISet<string> Tags { get; private set; }

        /// <summary>
        /// A copy that shares nothing with this one (the hub keeps its own copies, as the service does).
        /// </summary>
        internal RegistrationDescription Copy()
        {
            var copy = (RegistrationDescription)MemberwiseClone();
            copy.Tags = new HashSet<string>(Tags, StringComparer.Ordinal);
            return copy;
        }
    }

    /// <summary>
    /// The registration of an Android device with Google Cloud Messaging.
    /// </summary>
    public class GcmRegistrationDescription : RegistrationDescription
    {
        public GcmRegistrationDescription(string gcmRegistrationId, IEnumerable<string> tags)
            : base(PushPlatform.Gcm, gcmRegistrationId, tags)
        {
        }
    }

    /// <summary>
    /// The registration of an iOS device with the Apple Push Notification service.
    /// </summary>
    public class AppleRegistrationDescription : RegistrationDescription
    {
        public AppleRegistrationDescription(string deviceToken, IEnumerable<string> tags)
            : base(PushPlatform.Apple, deviceToken, tags)
        {
        }
    }

    /// <summary>
    /// The registration of a Windows device's channel with the Windows Push Notification Services.
    /// </summary>
    public class WindowsRegistrationDescription : RegistrationDescription
    {
        public WindowsRegistrationDescription(string channelUri, IEnumerable<string> tags)
            : base(PushPlatform.Windows, channelUri, tags)
        {
        }
    }
}
