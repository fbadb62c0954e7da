/*
 * A class marked [PushClient] supplies the connection string, hub name and a flag to
 * PushClientBase, and PushClientFactory.Create finds it by scanning the test assembly. The tests
 * register device handles for different platforms and tags and send a notification to one platform
 * and tag. They check how many sends succeed, that registering again with an existing registration
 * id moves it to a new tag, and that a null handle removes it.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Push;
using Xunit;

namespace Weltador.Cloud.Push.Tests
{
   /// <summary>
   /// An app's push client as app assemblies declare it: found by PushClientFactory through [PushClient].
   /// </summary>
   [PushClient]
   public class ExamplePushClient : PushClientBase
   {
      public ExamplePushClient()
         : base("Endpoint=sb://example-apps.servicebus.windows.net/;SharedAccessKeyName=DefaultFullSharedAccessSignature;SharedAccessKey=c2VjcmV0", "example-hub", false)
      {
      }
   }

   public class PushTests
   {
      /// <summary>
      /// xUnit builds a new PushTests for each test, so every test gets its own client from the
      /// factory.
      /// </summary>
      private readonly IPushClient mClient = PushClientFactory.Create(typeof(ExamplePushClient).Assembly, null);

      private INotificationResult Send(string os, string tag)
      {
         return mClient.SendNotification(new PushContent() { Alert = "New work order", Badge = 1 }, os, tag);
      }

      [Fact]
      public void NotificationReachesTheDevicesRegisteredWithTheTagOnThatPlatform()
      {
         // A fresh tag per test keeps registrations from other tests and runs out of the counts.
         string tag = Guid.NewGuid().ToString("N");
         IPushRegistry registry = mClient.RegisterPnsHandle(null, "gcm-handle-1", "Android", tag);
         // Same platform but another tag, so the Android send below must not reach it.
         mClient.RegisterPnsHandle(null, "gcm-handle-2", "Android", Guid.NewGuid().ToString("N"));
         mClient.RegisterPnsHandle(null, "apns-token-1", "iOS", tag);
         mClient.RegisterPnsHandle(null, "https://wns.example/channel-1", "Windows", tag);

         Assert.False(string.IsNullOrEmpty(registry.RegistrationId));
         Assert.True(registry.ExpirationTime > DateTime.UtcNow);

         INotificationResult result = Send("Android", tag);
         // Exactly one success: only one Android registration carries this tag. The iOS and
         // Windows ones are not counted for an Android send.
         Assert.Equal(1, result.Success);
         Assert.Equal(0, result.Failure);

         // A Windows device gets the badge and the toast.
         Assert.Equal(2, Send("Windows", tag).Success);
      }

      [Fact]
      public void RegisteringAgainMovesTheRegistrationToTheNewTagAndNoHandleRemovesIt()
      {
         string oldTag = Guid.NewGuid().ToString("N");
         string newTag = Guid.NewGuid().ToString("N");
         IPushRegistry registry = mClient.RegisterPnsHandle(null, "apns-token-2", "iOS", oldTag);

         // Passing the existing registration id updates that registration in place, so the id
         // stays the same while the handle and tag change.
         IPushRegistry renewed = mClient.RegisterPnsHandle(registry.RegistrationId, "apns-token-3", "iOS", newTag);
         Assert.Equal(registry.RegistrationId, renewed.RegistrationId);
         Assert.Equal(0, Send("iOS", oldTag).Success);
         Assert.Equal(1, Send("iOS", newTag).Success);

         // A null handle returns null and removes the registration, so nothing is left for the new
         // tag.
         Assert.Null(mClient.RegisterPnsHandle(registry.RegistrationId, null, "iOS", newTag));
         Assert.Equal(0, Send("iOS", newTag).Success);
      }
   }
}
