/*
 * These tests drive the admin portal's app configuration pages on the running server shared
 * through the "Server" collection. PortalSession signs in, fetches a page, and posts it back with
 * an event target and form values, returning the HTML of the answer. Because the system is shared,
 * every test that switches a setting on switches it off again in finally. Some tests also call the
 * server's REST resources with a session from mServer.Connect, to see how the portal setting acts
 * on an app.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel.Exceptions;
using Xunit;
using HttpMethod = System.Net.Http.HttpMethod;

namespace Weltador.TouchApps.OnPremise.ServerRole.Tests
{
   /// <summary>
   /// The admin portal's app configuration of a system (AppConfig, AppConfigDetail, SecurityInfoDetail,
   /// MetaValidation) on the running server, through its pages as a browser uses them.
   /// </summary>
   [Collection("Server")]
   public class AppConfigTests
   {
      internal const string PAGE = "AppConfig.aspx?system_id=" + ServerFixture.SYSTEM_ID;
      /// <summary>
      /// The app's enable checkbox is matched by an id ending in this app name plus version.
      /// </summary>
      private const string APP_BOX = "ExampleApp1.0.0";
      private const string DETAIL = "AppConfigDetail.aspx?app_name=ExampleApp&version=1.0.0&system_id=" + ServerFixture.SYSTEM_ID;

      private readonly ServerFixture mServer;

      public AppConfigTests(ServerFixture server)
      {
         mServer = server;
      }

      [Fact]
      public void AnAppVersionIsDisabledAfterConfirmationAndEnabledAgainOnceItsMetaDataIsDeployed()
      {
         // Removes the app's stored version rows straight from the database, so the test starts
         // with no version state left by earlier runs.
         DeployDownloadTests.Psql("postgres", "DELETE FROM mobile_application_version_tab WHERE app_name = 'ExampleApp'");
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            // In the form values, null stands for an unchecked box and "on" for a checked one.
            // Unchecking alone does not disable the version; the page only answers with a
            // confirmation dialog script.
            string html = session.PostBack(PAGE, session.Get(PAGE), APP_BOX, new Dictionary<string, string>() { { APP_BOX, null } });
            Assert.Contains("DeleteConfirmDialog(this, 'App Configuration','Are you sure you want to disable this app version for system id "
               + ServerFixture.SYSTEM_ID + "?','" + APP_BOX + "');", html);

            // Posting btnSave with the box unchecked confirms the change, and the page then shows
            // the box unchecked.
            html = session.PostBack(PAGE, session.Get(PAGE), "btnSave", new Dictionary<string, string>() { { APP_BOX, null } });
            Assert.False(AppBoxChecked(html));

            // Re-enabling before the meta data is deployed sends the browser to MetaValidation
            // instead of enabling.
            html = session.PostBack(PAGE, html, APP_BOX, new Dictionary<string, string>() { { APP_BOX, "on" } });
            Assert.EndsWith("/MetaValidation.aspx", session.Uri.AbsolutePath);
            Assert.Contains("Meta Data must be deployed.", html);

            // The page DeployMeta returns is used as the postback source, so the checkbox post
            // runs after the deployment.
            html = session.PostBack(PAGE, DeployMeta(session), APP_BOX, new Dictionary<string, string>() { { APP_BOX, "on" } });
            Assert.True(AppBoxChecked(html));

            // the ERP tells the version active again
            HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.AppActivation?pageSize=1&page=0", mServer.Connect("SARAH", "sarah").SessionID);
            request.Content = new StringContent("{\"AppName\":\"ExampleApp\",\"AppVersion\":\"1.0\",\"AppSecret\":\"FNDMOB\"}");
            // Asks the AppActivation resource as a signed-in user and expects its first row to
            // report the version active.
            Assert.True((bool)Newtonsoft.Json.Linq.JArray.Parse(mServer.Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result)[0]["Active"]);
         }
      }

      [Fact]
      public void MandatoryTwoFactorOfAnAppRefusesASessionOfOneFactor()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            SaveConfiguration(session, "example-app-hub"); // the flag applies to a saved configuration
            string html = session.Get(PAGE);
            // The checkbox's generated name is taken from the input that follows the
            // option="mandatory_tfa" marker.
            string box = Regex.Match(html, "option=\"mandatory_tfa\"><input id=\"[^\"]*\" type=\"checkbox\" name=\"([^\"]*)\"").Groups[1].Value;
            session.PostBack(PAGE, html, box, new Dictionary<string, string>() { { box, "on" } });
            try
            {
               HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/ExampleApp.ExampleOrder?pageSize=1&page=0", mServer.Connect("SARAH", "sarah").SessionID);
               request.Content = new StringContent("{}");
               HttpResponseMessage response = mServer.Http.SendAsync(request).Result;

               // A session that signed in with a password only is refused with
               // TwoFactorAuthenticationRequired while the flag is set.
               ServerFixture.AssertRefused(response, CloudAuthorizationException.ErrorType.TwoFactorAuthenticationRequired);
            }
            finally
            {
               // Unchecks the flag again so later tests in the collection can still use one-factor
               // sessions.
               session.PostBack(PAGE, session.Get(PAGE), box, new Dictionary<string, string>() { { box, null } });
            }
         }
      }

      [Fact]
      public void DeviceApprovalIsSwitchedOnWithALinkToTheDeviceRegister()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            session.PostBack(PAGE, session.Get(PAGE), "DeviceApprovalCheckBox", new Dictionary<string, string>() { { "DeviceApprovalCheckBox", "on" } });
            try
            {
               string html = session.Get(PAGE);

               Assert.Contains("href=\"DeviceApproval.aspx?systemId=" + ServerFixture.SYSTEM_ID + "\">Device Register for " + ServerFixture.SYSTEM_ID + "<", html);
            }
            finally
            {
               session.PostBack(PAGE, session.Get(PAGE), "DeviceApprovalCheckBox", new Dictionary<string, string>() { { "DeviceApprovalCheckBox", null } });
            }
         }
      }

      [Fact]
      public void AUserBlockedAfterFailedSignInsIsListedAndUnblocked()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            // Turns blocking on with a threshold of 2 failures and a duration of 600 seconds, long
            // enough that the block is still in force when the page is read.
            string html = session.PostBack(PAGE, session.Get(PAGE), "btnUpdateAuthBlockSettings", new Dictionary<string, string>()
            {
               { "cbAuthenticationBlockEnabled", "on" }, { "tbAuthenticationBlockThreshold", "2" }, { "tbAuthenticationBlockDuration", "600" }
            });
            try
            {
               for (int i = 0; i < 2; i++)
               {
                  // The second argument has the form "authenticate:" followed by system ID, user
                  // and encrypted password, separated by "^". A wrong password is answered with
                  // 401.
                  HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.AuthenticationDummy?pageSize=10&page=0",
                     "authenticate:" + ServerFixture.SYSTEM_ID + "^SARAH^" + mServer.EncryptPassword("wrong"));
                  Assert.Equal(HttpStatusCode.Unauthorized, mServer.Http.SendAsync(request).Result.StatusCode);
               }
               // After two failures the user reaches the threshold and appears in the
               // blocked-users table.
               html = session.Get(PAGE);
               Assert.Contains("<td>SARAH</td>", html);

               // Unblock-all empties the table, and the page shows its "no blocked users" text
               // instead.
               html = session.PostBack(PAGE, html, "lbUnblockAll");
               Assert.DoesNotContain("<td>SARAH</td>", html);
               Assert.Contains("&lt;no blocked users&gt;", html);
            }
            finally
            {
               // Switches blocking off, leaving the threshold and duration as they were.
               session.PostBack(PAGE, session.Get(PAGE), "btnUpdateAuthBlockSettings", new Dictionary<string, string>() { { "cbAuthenticationBlockEnabled", null } });
            }
         }
      }

      [Fact]
      public void ABlockThresholdBelowOneIsNotSaved()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.PostBack(PAGE, session.Get(PAGE), "btnUpdateAuthBlockSettings", new Dictionary<string, string>()
            {
               { "cbAuthenticationBlockEnabled", "on" }, { "tbAuthenticationBlockThreshold", "0" }, { "tbAuthenticationBlockDuration", "600" }
            });

            // A threshold of 0 is not saved: the blocked-users section does not appear and the
            // threshold box is rendered disabled.
            Assert.DoesNotContain("Blocked users", html);
            Assert.Contains("name=\"ctl00$mainContentPlaceHolder$tbAuthenticationBlockThreshold\" disabled=\"disabled\"", html);
         }
      }

      [Fact]
      public void TheConfigurationOfAnAppIsSavedAndBackGoesToTheAppConfiguration()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.Get(DETAIL);
            Assert.Contains("Configure ExampleApp 1.0.0", html);
            try
            {
               SaveConfiguration(session, "server-tests-hub");

               html = session.Get(DETAIL);
               Assert.Contains("<td>Notification hub path</td><td><input type=\"text\" value=\"server-tests-hub\"", html);
            }
            finally
            {
               SaveConfiguration(session, "example-app-hub");
            }

            // Back from the detail page returns to AppConfig for the same system, query string
            // included.
            session.PostBack(DETAIL, session.Get(DETAIL), "btnBack");
            Assert.Equal("/" + PAGE, session.Uri.PathAndQuery);
         }
      }

      [Fact]
      public void TheRoleScriptOfAnAppGrantsItsSecurityObjects()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.Get(PAGE);
            // Pulls the postback event target from the generateRoleScript link. &#39; is the
            // HTML-encoded apostrophe around the target.
            string link = Regex.Match(html, "command=\"generateRoleScript\" href=\"javascript:__doPostBack\\(&#39;([^&]*)&#39;").Groups[1].Value;

            string script = session.PostBack(PAGE, html, link);

            // The role name is the app name in upper case with a TOUCHAPP_ prefix, and the app's
            // view is granted to it.
            Assert.Contains("role_ VARCHAR2(30) := 'TOUCHAPP_EXAMPLEAPP';", script);
            Assert.Contains("Security_SYS.Grant_View('EXAMPLE_ORDER', role_);", script);
         }
      }

      [Fact]
      public void TheSecurityInfoOfAnAppListsItsObjectGroups()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.Get("SecurityInfoDetail.aspx?app_name=ExampleApp&version=1.0.0&system_id=" + ServerFixture.SYSTEM_ID);

            // The two spaces are part of the page's heading text.
            Assert.Contains("Security Info for  ExampleApp 1.0.0", html);
            Assert.Contains("<span class=\"tableLabel\">Mandatory Views</span>", html);
         }
      }

      [Fact]
      public void TheSecurityInfoOfAnUnknownAppSendsBackToTheCustomerPortal()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            session.Get("SecurityInfoDetail.aspx?app_name=NoSuchApp&version=1.0.0&system_id=" + ServerFixture.SYSTEM_ID);

            // An unknown app sends the browser back to CustomerPortal instead of showing an empty
            // page.
            Assert.EndsWith("/CustomerPortal.aspx", session.Uri.AbsolutePath);
         }
      }

      [Fact]
      public void MetaValidationWithoutResultsSendsBackToTheCustomerPortal()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            session.Get("MetaValidation.aspx?system_id=" + ServerFixture.SYSTEM_ID);

            Assert.EndsWith("/CustomerPortal.aspx", session.Uri.AbsolutePath);
         }
      }

      /// <summary>Saves the example app's configuration on AppConfigDetail with the notification hub path.</summary>
      private static void SaveConfiguration(PortalSession session, string hubPath)
      {
         string html = session.Get(DETAIL);
         // The hub path input's generated name is taken from the cell that follows its label.
         string box = Regex.Match(html, "<td>Notification hub path</td><td><input type=\"text\" value=\"[^\"]*\" name=\"([^\"]*)\"").Groups[1].Value;
         session.PostBack(DETAIL, html, "btnSave", new Dictionary<string, string>() { { box, hubPath } });
      }

      /// <summary>Clicks the example app's "Deploy Meta" on AppConfig and returns the page it answers with.</summary>
      internal static string DeployMeta(PortalSession session)
      {
         string html = session.Get(PAGE);
         string link = Regex.Match(html, "app_name=\"ExampleApp\" version=\"1.0.0\" command=\"deployMeta\" href=\"javascript:__doPostBack\\(&#39;([^&]*)&#39;").Groups[1].Value;
         return session.PostBack(PAGE, html, link);
      }

      private static bool AppBoxChecked(string html)
      {
         // Looks for the input whose id ends with APP_BOX. If none matches, Value is empty and the
         // method returns false.
         return Regex.Match(html, "<input id=\"[^\"]*" + Regex.Escape(APP_BOX) + "\"[^>]*>").Value.Contains("checked=\"checked\"");
      }
   }
}
