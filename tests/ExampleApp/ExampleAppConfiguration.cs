using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Push;

namespace ExampleApp
{
    /// <summary>
    /// The example app's configuration for a system (AppConfigDetail shows and saves it): the notification hub
    /// its push client sends through.
    /// </summary>
    public class ExampleAppConfiguration : AppConfigurationBase
    {
        [ConfigurationParameter(Name = "NotificationHubUrl", Description = "Notification hub URL", DefaultValue = "Endpoint=sb://example-app.servicebus.windows.net/;SharedAccessKeyName=DefaultFullSharedAccessSignature;SharedAccessKey=c2VjcmV0")]
        public string NotificationHubUrl { get; set; }

        [ConfigurationParameter(Name = "NotificationHubPath", Description = "Notification hub path", DefaultValue = "example-app-hub")]
        public string NotificationHubPath { get; set; }
    }

    /// <summary>
    /// The example app's push client, found by PushClientFactory through [PushClient], configured for the system.
    /// </summary>
    [PushClient]
    public class ExamplePushClient : PushClientBase
    {
        public ExamplePushClient()
            : base(null, null, false)
        {
        }

        public override void Configure(AppConfigurationBase appConfigBase)
        {
            ChangeConfigurationValues((string)appConfigBase.GetPropertyValue("NotificationHubUrl"), (string)appConfigBase.GetPropertyValue("NotificationHubPath"));
        }
    }
}
