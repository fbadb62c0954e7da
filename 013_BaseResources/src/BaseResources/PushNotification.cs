/*
 * Sends one push notification for an app version to devices of one OS, filtered by a tag
 * expression, and reports the delivery counts. Put checks five mandatory inputs, builds a minimal
 * client description from them, asks the app manager for a push client for that client and system,
 * and sends the content. When the send returns a result, the counts and the hub URL and path from
 * the app's configuration are copied onto the resource. The resource is then returned as the
 * single result.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Base;

namespace Weltador.Cloud.BaseResources
{
    /// <summary>
    ///    Sending push notifications to all devices.
    /// </summary>
    /// <remarks>
    /// <para>FNDMOB 3.2</para>
    /// <para>Method: Get</para>
    /// <para>Example usage on URL:</para>
    /// <para>
    /// <code>localhost:49224/resource/BaseResources/PushNotification</code>
    /// </para>
    /// <para>
    /// <code>{
    ///    "Content": {        
    ///        "Title": "Push notification 1",
    ///        "Body": "Push notification from FndMobileApp..."
    ///    },
    ///    "AppName":FNDINT,
    ///    "Version":3.2.0.0,
    ///    "TargetOs": "iOS",
    ///    "Tag":"User='USER1' or User='USER2'"
    ///}</code>
    /// </para>
    /// </remarks>   
    public class PushNotification : Resource
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards.
        /// </summary>
        private AppManagerBase m_appManager;

        /// <summary>
        /// The app manager is required because Put resolves both the push client and the
        /// configuration through it.
        /// </summary>
        public PushNotification(AppManagerBase appManager)
        {
            if (appManager == null)
            {
                throw new System.ArgumentNullException("appManager");
            }

            m_appManager = appManager;
        }

        /// <summary>
        /// Push content
        /// </summary>
        /// <ParameterType IsTable="true">Weltador.Cloud.ObjectModel.PushContent</ParameterType>
        [FieldAttribute]
        public PushContent Content { get; set; }
        /// <summary>
        /// Application name
        /// </summary>
        [FieldAttribute]
        public string AppName { get; set; }
        /// <summary>
        /// Application version
        /// </summary>
        [FieldAttribute]
        public string Version { get; set; }
        /// <summary>
        /// Target OS
        /// </summary>
        [FieldAttribute]
        public string TargetOs { get; set; }
        /// <summary>
        /// Tag
        /// </summary>
        [FieldAttribute]
        public string Tag { get; set; }
        /// <summary>
        /// Notification Hub Url
        /// </summary>
        [FieldAttribute]
        public string NotificationHubUrl { get; set; }
        /// <summary>
        /// Notification Hub Path
        /// </summary>
        [FieldAttribute]
        public string NotificationHubPath { get; set; }
        /// <summary>
        /// Failures
        /// </summary>
        [FieldAttribute]
        public long Failure { get; set; }
        /// <summary>
        /// Success
        /// </summary>
        [FieldAttribute]
        public long Success { get; set; }

        /// <summary>
        /// Checks run in the order Content, AppName, Version, TargetOs, Tag, and only the first
        /// missing one is reported; empty strings count as missing.
        /// </summary>
        public override ResourceList Put()
        {
            if (Content == null)
            {
                throw new ObjectModel.Exceptions.CloudResourceException(ObjectModel.Exceptions.CloudResourceException.ErrorType.INVALID_PARAMETER, string.Format(global::Weltador.Cloud.BaseResources.Properties.Resources.ERROR_MANDATORY_FIELD, "Content"));
            }
            if (string.IsNullOrEmpty(AppName))
            {
                throw new ObjectModel.Exceptions.CloudResourceException(ObjectModel.Exceptions.CloudResourceException.ErrorType.INVALID_PARAMETER, string.Format(global::Weltador.Cloud.BaseResources.Properties.Resources.ERROR_MANDATORY_FIELD, "AppName"));
            }
            if (string.IsNullOrEmpty(Version))
            {
                throw new ObjectModel.Exceptions.CloudResourceException(ObjectModel.Exceptions.CloudResourceException.ErrorType.INVALID_PARAMETER, string.Format(global::Weltador.Cloud.BaseResources.Properties.Resources.ERROR_MANDATORY_FIELD, "Version"));
            }
            if (string.IsNullOrEmpty(TargetOs))
            {
                throw new ObjectModel.Exceptions.CloudResourceException(ObjectModel.Exceptions.CloudResourceException.ErrorType.INVALID_PARAMETER, string.Format(global::Weltador.Cloud.BaseResources.Properties.Resources.ERROR_MANDATORY_FIELD, "TargetOs"));
            }
            if (string.IsNullOrEmpty(Tag))
            {
                throw new ObjectModel.Exceptions.CloudResourceException(ObjectModel.Exceptions.CloudResourceException.ErrorType.INVALID_PARAMETER, string.Format(global::Weltador.Cloud.BaseResources.Properties.Resources.ERROR_MANDATORY_FIELD, "Tag"));
            }

            // Version fills both AppVersion and ProtocolVersion; ApplicationId and Locale are left
            // unset.
            ObjectModel.ClientInfo client = new ObjectModel.ClientInfo() { AppName = AppName, AppVersion = Version, OS = TargetOs, ProtocolVersion = Version };

            App app;
            // GetPushClient also returns, through app, the app it resolved; that app's name and
            // version, not the request fields, are used for the configuration lookups below.
            INotificationResult pResult = m_appManager.GetPushClient(client, SystemName, out app).SendNotification(Content, TargetOs, Tag);

            // With a null result, Failure, Success and both hub fields keep whatever values they
            // already had: 0 and null unless the caller set them.
            if (pResult != null)
            {
                Failure = pResult.Failure;
                Success = pResult.Success;
                // Configuration is fetched once per property, so each of these two lines does its
                // own lookup.
                NotificationHubUrl = m_appManager.GetConfiguration(app.Name, app.Version, SystemName).GetPropertyValue("NotificationHubUrl").ToString();
                NotificationHubPath = m_appManager.GetConfiguration(app.Name, app.Version, SystemName).GetPropertyValue("NotificationHubPath").ToString();
            }

            // The same instance, inputs included, is returned as the only item.
            return new ResourceList(this);
        }
    }
}
