/*
 * Runs base resources against a server set up once per test class: xUnit builds one ServerFixture
 * for all tests of BaseResourcesTests and disposes it after them. The fixture makes a temporary
 * folder, registers one system with a key container and an ERP URL, and loads the example app's
 * assembly through AppManager. Each test signs in a user where needed, then builds resources
 * through Resource<T>, which gives every resource a client, a tracker and a context. The tests
 * cover push registration and notification, app activation by app secret, two-factor registration
 * and code checks, and cache reads and deletes guarded by a secret.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Production;
using Weltador.Cloud.Production.Cache;
using Weltador.Cloud.Scripting.Execution.Tests;
using Weltador.Cloud.Utils;
using Xunit;

namespace Weltador.Cloud.BaseResources.Tests
{
   /// <summary>
   /// The server as the Downlink (014) joins it for the base resources: the admin database on a new store, the
   /// ERP stand-in (with the ManageDeviceApp section), one system whose ERP server is the stand-in, and 008
   /// AppManager with the example app in its Apps folder (enabled for the system).
   /// </summary>
   public sealed class ServerFixture : IDisposable
   {
      public const string SystemID = "BR.TEST.1";
      private readonly string mFolder;

      public ServerFixture()
      {
         // A new GUID per fixture gives each test run its own folder, removed again in Dispose.
         mFolder = Path.Combine(Path.GetTempPath(), "BaseResources.Tests-" + Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(Path.Combine(mFolder, "Apps"));
         // Set before any data source is used, so that data paths built on DataDirectory point
         // into the new folder.
         AppDomain.CurrentDomain.SetData("DataDirectory", mFolder);

         // Created before the system is saved, because the system stores the container's name and
         // sign-in passwords are encrypted with it.
         Keys = new KeyContainerFixture();
         int orderID = new ServiceOrderDataSource().ObtainServiceOrderID("CUST-" + SystemID);
         new ServiceInstanceDataSource().ObtainServiceInstanceID(orderID, SystemID, 0, null);
         // The system is read back by its ID and amended, and its generated service_instance_id is
         // taken only after saving.
         ServiceInstance system = ProductionStorageUtil.GetServiceInstance(SystemID);
         system.key_container_name = Keys.KeyContainerName;
         system.application_server_url = "erp://" + SystemID;
         system.uplink_ifsapp_version = ApplicationVersion.APPS9.ToString();
         ProductionStorageUtil.SaveServiceInstance(system);
         ServiceInstanceID = system.service_instance_id;

         string app = typeof(ExampleApp.ExampleAppConfiguration).Assembly.Location;
         File.Copy(app, Path.Combine(mFolder, "Apps", Path.GetFileName(app)));
         // The assembly is copied and the location set before Initialise runs, so AppManager
         // starts with the example app in its Apps folder.
         AppManager.ResourceLocation = Path.Combine(mFolder, "Apps");
         AppManager.Initialise();
      }

      public KeyContainerFixture Keys { get; private set; }

      public int ServiceInstanceID { get; private set; }

      /// <summary>A resource as the Downlink makes it: by BaseResourceHandler, in the signed-in user's context.</summary>
      public T Resource<T>(ClientInfo client, string user, CustomerServer server) where T : Resource
      {
         // The tracker carries the client and the signed-in system and user, as a request to the
         // Downlink would.
         var tracker = new TransactionTracker();
         tracker.SetClientInfo(client);
         tracker.SetAuthentication(ServiceInstanceID, SystemID, user, 0);
         Resource resource = BaseResourceHandler.InstantiateBaseResource(typeof(T).FullName, client, AppManagerBase.Instance, false);
         resource.SetContext(server, user, tracker, "en-US");
         // The cast throws InvalidCastException if the handler returns a resource of another type
         // than T.
         return (T)resource;
      }

      public void Dispose()
      {
         Keys.Dispose();
         // Deleted recursively after the keys are disposed, taking the copied app and every stored
         // file with it.
         Directory.Delete(mFolder, true);
      }
   }

   public class BaseResourcesTests : IClassFixture<ServerFixture>
   {
      private const string USER = "SARAH";
      private const string APP_NAME = "ExampleApp";
      private readonly ServerFixture mServer;

      public BaseResourcesTests(ServerFixture server)
      {
         mServer = server;
      }

      private static ClientInfo Client(string device)
      {
         return new ClientInfo() { AppName = APP_NAME, AppVersion = "1.0", ProtocolVersion = "1.0", OS = "Android", OSversion = "14", ApplicationId = device };
      }

      [Fact]
      public void PushRegistrationOfADeviceMakesTheNotificationToItsTagReachIt()
      {
         var server = new OnPremiseCustomerServer(ServerFixture.SystemID);
         // Signs the user in with a password encrypted by the fixture's key container, as the
         // Downlink passes it on.
         server.AuthenticateUser(ProductionStorageUtil.GetServiceInstance(ServerFixture.SystemID), USER, mServer.Keys.Encrypt("sarah"), "en-US", "device-1");

         PushRegistry registry = mServer.Resource<PushRegistry>(Client("device-1"), USER, server);
         registry.DeviceId = "device-1";
         registry.PnsHandle = "gcm-handle-of-device-1";
         registry.Put();
         Assert.False(string.IsNullOrEmpty(registry.RegistrationId));

         PushNotification notification = mServer.Resource<PushNotification>(Client(null), USER, server);
         notification.Content = new PushContent() { Alert = "Work order 4711 assigned", Badge = 1 };
         notification.AppName = APP_NAME;
         notification.Version = "1.0";
         notification.TargetOs = "Android";
         // Addressing the notification by the registry's tag is what makes it reach device-1, so
         // one success and no failure are expected.
         notification.Tag = registry.Tag;
         notification.Put();

         Assert.Equal(1, notification.Success);
         Assert.Equal(0, notification.Failure);
         Assert.Equal("example-app-hub", notification.NotificationHubPath);
      }

      [Fact]
      public void AppActivationAnswersTheConfiguredAppSecretOnly()
      {
         var server = new OnPremiseCustomerServer(ServerFixture.SystemID);
         server.AuthenticateUser(ProductionStorageUtil.GetServiceInstance(ServerFixture.SystemID), USER, mServer.Keys.Encrypt("sarah"), "en-US", "device-1");
         Func<string, AppActivation> activation = secret =>
         {
            AppActivation query = mServer.Resource<AppActivation>(Client(null), USER, server);
            query.AppName = APP_NAME;
            query.AppVersion = "1.0";
            query.AppSecret = secret;
            return query;
         };

         // Any secret other than the configured one raises CloudAppException; the configured one
         // answers exactly one activation.
         Assert.Throws<CloudAppException>(() => activation("FNDMOB").Get(0, 0));
         Assert.Single(activation("app-secret-of-the-tests").Get(0, 0));
      }

      /// <summary>The code an authenticator app shows now for a Base32 secret (RFC 6238: HMAC-SHA1, 30 s, 6 digits).</summary>
      private static string AuthenticatorApp(string secret)
      {
         var key = new System.Collections.Generic.List<byte>();
         int buffer = 0, bits = 0;
         foreach (char c in secret)
         {
            // Base32 decoding: each character adds 5 bits, and each time 8 or more are held the
            // top 8 are taken as a byte. For "GE": G is 6, E is 4, buffer becomes 6<<5|4 = 196
            // with 10 bits, and 196>>2 gives byte 49.
            buffer = (buffer << 5) | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
            if ((bits += 5) >= 8)
               key.Add((byte)(buffer >> (bits -= 8)));
         }
         // The time step counter is seconds since the Unix epoch divided by 30.
         byte[] counter = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
         // BitConverter gives the machine's byte order; reversing it yields the big-endian counter
         // RFC 6238 hashes on little-endian machines.
         Array.Reverse(counter);
         byte[] hash = new HMACSHA1(key.ToArray()).ComputeHash(counter);
         // Dynamic truncation: the low 4 bits of the last byte pick an offset of 0 to 15, and the
         // 4 bytes from there, with the top bit cleared, form a 31-bit number.
         int offset = hash[hash.Length - 1] & 0x0f;
         int binary = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
         // The number modulo 1,000,000 is padded to 6 digits, so 1234 becomes "001234".
         return (binary % 1000000).ToString("D6");
      }

      [Fact]
      public void RegisteredTwoFactorSecretIsAcceptedAndRegisteringAgainReplacesIt()
      {
         Func<string> register = () =>
         {
            CloudadminDataSource.ClearContext(); // as a new request starts with a new context
            TfaRegistry tfa = mServer.Resource<TfaRegistry>(Client("device-2"), USER, null);
            tfa.Hash = HashMethod.SHA1;
            tfa.Step = 30;
            tfa.Digits = 6;
            tfa.Pin = "4711";
            tfa.Put();
            return tfa.Secret;
         };
         // the server checks the code for the app the user signs in with (ClientInfo.AppName)
         Func<string, bool> signIn = code => ProductionStorageUtil.AuthenticateCode(mServer.ServiceInstanceID, APP_NAME, USER, "device-2", "4711" + code);

         string first = register();
         Assert.True(signIn(AuthenticatorApp(first)));

         string second = register();
         // A second registration yields a new secret; afterwards only its codes pass, and a code
         // from the first secret fails with TfaInvalidCode.
         Assert.NotEqual(first, second);
         Assert.True(signIn(AuthenticatorApp(second)));
         Assert.Equal(CloudAuthorizationException.ErrorType.TfaInvalidCode, Assert.Throws<CloudAuthorizationException>(() => signIn(AuthenticatorApp(first))).ErrorID);
      }

      [Fact]
      public void CacheItemIsRoutedAndReadsAndDeletesTheServerCacheWithTheSecretOnly()
      {
         // The cache key equals the system ID, the entry the CacheItem resource reads and deletes
         // in the SystemString region.
         CacheManager.DefaultCache.Put<string>("BR.TEST.1", "uplink-token");
         Func<string, CacheItem> cacheItem = secret =>
         {
            // Built with no user and no server, as the cache is guarded by the secret alone.
            CacheItem item = mServer.Resource<CacheItem>(Client(null), null, null);
            item.Region = "SystemString";
            item.Key = "BR.TEST.1";
            item.Secret = secret;
            return item;
         };

         Assert.Equal(CloudAuthorizationException.ErrorType.Authentication, Assert.Throws<CloudAuthorizationException>(() => cacheItem("wrong").Get(0, 0)).ErrorID);
         // The value comes back serialized, so the cached string appears in quotes.
         Assert.Equal("\"uplink-token\"", ((CacheItem)cacheItem("cache-secret-of-the-tests").Get(0, 0)[0]).Value);

         CacheItem delete = cacheItem("cache-secret-of-the-tests");
         // The DELETE command sent with Put removes the entry, which the default cache then no
         // longer returns.
         delete.Command = "DELETE";
         delete.Put();
         Assert.Null(CacheManager.DefaultCache.Get<string>("BR.TEST.1"));
      }
   }
}
