using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Push;

// The test assembly is also the example app that 008 AppManager loads from the Apps folder.
[assembly: AppVersion(Name = Weltador.Cloud.BaseResources.Tests.ExampleAppConfiguration.AppName, Major = 1, Minor = 0, Revision = 0)]

namespace Weltador.Cloud.BaseResources.Tests
{
   /// <summary>
   /// The example app's configuration: the notification hub its push client sends through.
   /// </summary>
   public class ExampleAppConfiguration : AppConfigurationBase
   {
      public const string AppName = "BaseResourcesExampleApp";

      [ConfigurationParameter(Name = "Notification hub URL", DefaultValue = "Endpoint=sb://example-apps.servicebus.windows.net/;SharedAccessKeyName=DefaultFullSharedAccessSignature;SharedAccessKey=c2VjcmV0")]
      public string NotificationHubUrl { get; set; }

      [ConfigurationParameter(Name = "Notification hub path", DefaultValue = "base-resources-hub")]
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
