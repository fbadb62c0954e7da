/*
 * Exercises the mobile REST endpoints of the running server: sign-in and its refusals, paging,
 * create, update and delete, binary reads, the CORS preflight, the cache-item secret, push
 * delivery and transaction logging. Typed calls go through the CloudConnection returned by the
 * fixture's Connect. Other calls are built with the fixture's Request and sent with its
 * HttpClient. Refusals are checked with ServerFixture.AssertRefused. The tests rely on example
 * orders already in the ERP and on the fixture's system and users.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using ExampleApp;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel.Exceptions;
using Xunit;
using HttpMethod = System.Net.Http.HttpMethod;

namespace Weltador.TouchApps.OnPremise.ServerRole.Tests
{
   /// <summary>
   /// The mobile REST API of the running server (Downlink.svc), through the project's own client CloudConnection
   /// where it reaches the call, else plain HTTP as mobile clients send it.
   /// </summary>
   [Collection("Server")]
   public class DownlinkTests
   {
      private readonly ServerFixture mServer;

      public DownlinkTests(ServerFixture server)
      {
         mServer = server;
      }

      [Fact]
      public void StartSetsUpTheDownloadsFolderOfEachSystem()
      {
         // The folder is expected for the fixture's system as soon as the server runs, with no
         // call made first.
         Assert.True(Directory.Exists(Path.Combine(mServer.WebRoot, "Downloads", ServerFixture.SYSTEM_ID)));
      }

      [Fact]
      public void SignInWithTheRightPasswordReturnsASession()
      {
         CloudConnection connection = mServer.Connect("ALAIN", "alain");

         Assert.StartsWith("session:", connection.SessionID);
      }

      [Fact]
      public void AWrongPasswordIsRefusedWithTheAuthorizationErrorHeader()
      {
         // The authenticate: value, carrying a wrong encrypted password, is sent in place of a
         // session id.
         HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.AuthenticationDummy?pageSize=10&page=0",
            "authenticate:" + ServerFixture.SYSTEM_ID + "^ALAIN^" + mServer.EncryptPassword("wrong"));

         HttpResponseMessage response = mServer.Http.SendAsync(request).Result;

         ServerFixture.AssertRefused(response, CloudAuthorizationException.ErrorType.ERROR_UPLINK_AUTHENTICATION);
      }

      [Fact]
      public void AnUnknownSystemIsRefused()
      {
         HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.AuthenticationDummy?pageSize=10&page=0",
            "authenticate:nosuchsystem^ALAIN^" + mServer.EncryptPassword("alain"));

         HttpResponseMessage response = mServer.Http.SendAsync(request).Result;

         // An unknown system gives Unauthorized rather than the uplink authentication error that a
         // wrong password gives.
         ServerFixture.AssertRefused(response, CloudAuthorizationException.ErrorType.Unauthorized);
      }

      [Fact]
      public void AnUnknownSessionIsRefusedAsExpired()
      {
         // A well-formed session value with a random GUID that no sign-in has issued.
         HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/ExampleApp.ExampleOrder?pageSize=1&page=0", "session:" + Guid.NewGuid());

         HttpResponseMessage response = mServer.Http.SendAsync(request).Result;

         ServerFixture.AssertRefused(response, CloudAuthorizationException.ErrorType.SESSION_NOT_FOUND);
      }

      [Fact]
      public void GetReturnsTheSeededRowsPageByPage()
      {
         CloudConnection connection = mServer.Connect("ALAIN", "alain");

         // Page size 5 and page 1, counted from zero, give orders 6 to 10. Order 6 is expected
         // with description Example order 6 and quantity 60.
         List<ExampleOrder> page = connection.Get(new ExampleOrder(), 5, 1);

         Assert.Equal(new int?[] { 6, 7, 8, 9, 10 }, page.Select(o => o.OrderNo).ToArray());
         Assert.Equal("Example order 6", page[0].Description);
         Assert.Equal(60, page[0].Quantity);
      }

      [Fact]
      public void PutAndDeleteReachTheErp()
      {
         CloudConnection connection = mServer.Connect("ALAIN", "alain");

         // A new row comes back with ObjVersion 1 and the update raises it to 2. The updated row's
         // OrderNo, ObjId and ObjVersion are then used for the delete.
         ExampleOrder created = connection.PutOne(new ExampleOrder() { Description = "Made by Server.Tests", Quantity = 3 });
         created.Quantity = 4;
         ExampleOrder modified = connection.PutOne(created);
         ExampleOrder read = connection.GetOne(new ExampleOrder() { OrderNo = created.OrderNo });

         // the Downlink's DELETE takes the resource's fields from the query string
         HttpRequestMessage delete = mServer.Request(HttpMethod.Delete, String.Format("resource/ExampleApp.ExampleOrder?OrderNo={0}&ObjId={1}&ObjVersion={2}",
            modified.OrderNo, modified.ObjId, modified.ObjVersion), connection.SessionID);
         HttpResponseMessage deleted = mServer.Http.SendAsync(delete).Result;

         Assert.Equal("1", created.ObjVersion);
         Assert.Equal("2", modified.ObjVersion);
         Assert.Equal(4, read.Quantity);
         Assert.Equal("Made by Server.Tests", read.Description);
         Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
         // GetOne answers null once the row is gone, which shows that the delete reached the ERP.
         Assert.Null(connection.GetOne(new ExampleOrder() { OrderNo = created.OrderNo }));
      }

      [Fact]
      public void BinaryGetAnswersWithTheContent()
      {
         CloudConnection connection = mServer.Connect("ALAIN", "alain");

         // The binary content of order 3 is expected to be its description as text.
         using (StreamReader reader = new StreamReader(connection.BinaryGet(new ExampleOrder() { OrderNo = 3 })))
         {
            Assert.Equal("Example order 3", reader.ReadToEnd());
         }
      }

      [Fact]
      public void OptionsReturnsTheCorsHeaders()
      {
         // The preflight carries no session value, so it must be answered without a sign-in. The
         // requested header name is expected back in Access-Control-Allow-Headers.
         HttpRequestMessage request = mServer.Request(new HttpMethod("OPTIONS"), "resource/ExampleApp.ExampleOrder", null);
         request.Headers.Add("Access-Control-Request-Headers", "x-weltadorcloud-authorization");

         HttpResponseMessage response = mServer.Http.SendAsync(request).Result;

         Assert.Equal(HttpStatusCode.OK, response.StatusCode);
         Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
         Assert.Equal("PUT, POST, DELETE, OPTIONS", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
         Assert.Equal("x-weltadorcloud-authorization", response.Headers.GetValues("Access-Control-Allow-Headers").Single());
      }

      [Fact]
      public void CacheItemAnswersOnlyACallWithTheCacheSecret()
      {
         // Each call carries no session; the secret travels in the JSON body together with a
         // region name.
         Func<string, HttpResponseMessage> cacheItem = secret =>
         {
            HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.CacheItem?pageSize=10&page=0", null);
            request.Content = new StringContent("{\"Region\":\"server-tests\",\"Secret\":\"" + secret + "\"}");
            return mServer.Http.SendAsync(request).Result;
         };

         Assert.Equal(HttpStatusCode.OK, cacheItem(ServerFixture.CACHE_SECRET).StatusCode);
         HttpResponseMessage refused = cacheItem("wrong");
         ServerFixture.AssertRefused(refused, CloudAuthorizationException.ErrorType.Authentication);
      }

      [Fact]
      public void ThePushNotificationOfTheErpWithItsAuthenticatorTokenReachesADeviceRegisteredForPush()
      {
         // the first sign-in registers the server's downlink URL and a token with the ERP (OnPremiseUplink, as IFSMOBILITY)
         string session = mServer.Connect("SARAH", "sarah").SessionID;
         // The PUT registers a device id with its notification handle, and the first element of
         // the answer gives the Tag that the push below targets.
         HttpRequestMessage register = mServer.Request(HttpMethod.Put, "resource/Weltador.Cloud.BaseResources.PushRegistry", session);
         register.Content = new StringContent("{\"DeviceId\":\"server-tests-device\",\"PnsHandle\":\"gcm-handle-of-server-tests-device\"}");
         string tag = JArray.Parse(mServer.Http.SendAsync(register).Result.Content.ReadAsStringAsync().Result)[0]["Tag"].ToString();
         // The ERP's token row may appear only after the sign-in, so this polls up to 20 times,
         // 500 ms apart after an immediate first try. An empty string means the token is not there
         // yet.
         string token = "";
         for (int i = 0; i < 20 && token.Length == 0; i++)
         {
            System.Threading.Thread.Sleep(i == 0 ? 0 : 500);
            token = DeployDownloadTests.Psql("postgres", "SELECT token FROM uplink_registration_tab WHERE system_id = '" + ServerFixture.SYSTEM_ID + "'");
         }

         // The ERP's call authenticates with authenticator-token:<system>^<token> instead of a
         // user session.
         HttpRequestMessage push = mServer.Request(HttpMethod.Put, "resource/Weltador.Cloud.BaseResources.PushNotification", "authenticator-token:" + ServerFixture.SYSTEM_ID + "^" + token);
         push.Content = new StringContent("{\"Content\":{\"Alert\":\"Order 4711 assigned\"},\"AppName\":\"ExampleApp\",\"Version\":\"1.0\",\"TargetOs\":\"Android\",\"Tag\":\"" + tag + "\"}");
         HttpResponseMessage response = mServer.Http.SendAsync(push).Result;

         Assert.Equal(HttpStatusCode.OK, response.StatusCode);
         // Success is expected to be 1 for the single device registered under the tag.
         Assert.Equal(1, (int)JArray.Parse(response.Content.ReadAsStringAsync().Result)[0]["Success"]);
      }

      [Fact]
      public void EachCallIsWrittenToTheTransactionLog()
      {
         CloudConnection connection = mServer.Connect("SARAH", "sarah");
         // The threshold is one second early, so a log entry stored with coarser time precision
         // still compares as not earlier.
         DateTime before = CloudadminDataSource.NowUtc.AddSeconds(-1);

         connection.Get(new ExampleOrder() { OrderNo = 1 });

         // Reads the most recent transaction for that system, app and user; its description pairs
         // the resource class name with the HTTP method.
         TransactionLog last = new TransactionLogDataSource().GetLastTransaction(ServerFixture.SYSTEM_ID, "ExampleApp", "SARAH", null);
         Assert.Equal("ExampleOrder GET", last.transaction_desc);
         Assert.Equal("ExampleApp.ExampleOrder", last.resource);
         Assert.True(last.timestamp >= before);
      }
   }
}
