using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Weltador.Cloud.Downlink.Interface;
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
      private const string PAGE = "AppConfig.aspx?system_id=" + ServerFixture.SYSTEM_ID;
      private const string APP_BOX = "ExampleApp1.0.0";

      private readonly ServerFixture mServer;

      public AppConfigTests(ServerFixture server)
      {
         mServer = server;
      }

      [Fact]
      public void AnAppVersionIsDisabledAfterConfirmationAndEnabledAgain()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.PostBack(PAGE, session.Get(PAGE), APP_BOX, new Dictionary<string, string>() { { APP_BOX, null } });
            Assert.Contains("DeleteConfirmDialog(this, 'App Configuration','Are you sure you want to disable this app version for system id "
               + ServerFixture.SYSTEM_ID + "?','" + APP_BOX + "');", html);

            html = session.PostBack(PAGE, session.Get(PAGE), "btnSave", new Dictionary<string, string>() { { APP_BOX, null } });
            Assert.False(AppBoxChecked(html));

            html = session.PostBack(PAGE, html, APP_BOX, new Dictionary<string, string>() { { APP_BOX, "on" } });
            Assert.True(AppBoxChecked(html));
         }
      }

      [Fact]
      public void MandatoryTwoFactorCannotBeSetForAnAppThatDoesNotSupportIt()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.Get(PAGE);

            Assert.Matches("option=\"mandatory_tfa\"><input [^>]*disabled=\"disabled\"", html);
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
            string html = session.PostBack(PAGE, session.Get(PAGE), "btnUpdateAuthBlockSettings", new Dictionary<string, string>()
            {
               { "cbAuthenticationBlockEnabled", "on" }, { "tbAuthenticationBlockThreshold", "2" }, { "tbAuthenticationBlockDuration", "600" }
            });
            try
            {
               for (int i = 0; i < 2; i++)
               {
                  HttpRequestMessage request = mServer.Request(HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.AuthenticationDummy?pageSize=10&page=0",
                     "authenticate:" + ServerFixture.SYSTEM_ID + "^SARAH^" + mServer.EncryptPassword("wrong"));
                  Assert.Equal(HttpStatusCode.Unauthorized, mServer.Http.SendAsync(request).Result.StatusCode);
               }
               html = session.Get(PAGE);
               Assert.Contains("<td>SARAH</td>", html);

               html = session.PostBack(PAGE, html, "lbUnblockAll");
               Assert.DoesNotContain("<td>SARAH</td>", html);
               Assert.Contains("&lt;no blocked users&gt;", html);
            }
            finally
            {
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

            Assert.DoesNotContain("Blocked users", html);
            Assert.Contains("name=\"ctl00$mainContentPlaceHolder$tbAuthenticationBlockThreshold\" disabled=\"disabled\"", html);
         }
      }

      [Fact]
      public void TheConfigurationPageOfAnAppGoesBackToTheAppConfiguration()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string page = "AppConfigDetail.aspx?app_name=ExampleApp&version=1.0.0&system_id=" + ServerFixture.SYSTEM_ID;
            string html = session.Get(page);
            Assert.Contains("Configure ExampleApp 1.0.0", html);

            session.PostBack(page, html, "btnBack");

            Assert.Equal("/" + PAGE, session.Uri.PathAndQuery);
         }
      }

      [Fact]
      public void TheSecurityInfoOfAnAppListsItsObjectGroups()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.Get("SecurityInfoDetail.aspx?app_name=ExampleApp&version=1.0.0&system_id=" + ServerFixture.SYSTEM_ID);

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

      private static bool AppBoxChecked(string html)
      {
         return Regex.Match(html, "<input id=\"[^\"]*" + Regex.Escape(APP_BOX) + "\"[^>]*>").Value.Contains("checked=\"checked\"");
      }
   }
}
