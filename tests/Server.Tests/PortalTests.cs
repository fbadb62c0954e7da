/*
 * End-to-end tests of the admin portal, driven through PortalSession the way a browser uses the
 * pages, against the one server that the "Server" collection shares. Most tests sign in, then get
 * pages and post their forms back, checking both the final address after redirects and the
 * returned HTML. Tests that need extra state (a pending device, a system's device approval
 * setting, app configurations, an installer file) set it up directly through the data sources or
 * the file system and undo it in finally. They undo it because every test in the collection sees
 * the same server, database and web root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Weltador.Cloud.AdminDb;
using Xunit;

namespace Weltador.TouchApps.OnPremise.ServerRole.Tests
{
   /// <summary>
   /// The admin portal's sign-in, customer portal, system details and downloads on the running server, through
   /// its pages as a browser uses them.
   /// </summary>
   [Collection("Server")]
   public class PortalTests
   {
      /// <summary>
      /// The collection's single ServerFixture, which xUnit passes to the constructor of every test
      /// class in the "Server" collection.
      /// </summary>
      private readonly ServerFixture mServer;

      public PortalTests(ServerFixture server)
      {
         mServer = server;
      }

      [Fact]
      public void AnErpAdministratorSignsInAndSeesTheSystemsAndServiceOrders()
      {
         // SignIn throws unless the post lands on CustomerPortal.aspx, so the using block only
         // runs for the default user after a successful sign-in.
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.Get("CustomerPortal.aspx");

            // The header shows the signed-in user as name@system, and the systems grid shows the
            // fixture's system in a cell of its own.
            Assert.Contains("Alain Dufresne@" + ServerFixture.SYSTEM_ID, html);
            Assert.Contains("<td>" + ServerFixture.SYSTEM_ID + "</td>", html);
            Assert.Contains("WELTADOR Customer ID", html);
         }
      }

      [Fact]
      public void AnErpUserWithoutTheAdministratorPrivilegeIsRefused()
      {
         // A refused sign-in stays on SignIn.aspx, so SignIn throws with the text of the page's
         // failure notification as its message.
         InvalidOperationException refused = Assert.Throws<InvalidOperationException>(() => PortalSession.SignIn(mServer, "SARAH", "sarah"));

         Assert.Contains("You must have administrative privileges to Sign In", refused.Message);
      }

      [Fact]
      public void ALocalAdministratorOfTheAuthenticateServiceSignsInAndAWrongPasswordIsRefused()
      {
         using (PortalSession session = new PortalSession(mServer))
         {
            // Local admin mode: system "*", a ".\" user, and the LocalAdmin box sent as "on", the
            // way a browser sends a checked box.
            string html = session.PostBack("SignIn.aspx", session.Get("SignIn.aspx"), "LoginButton", new Dictionary<string, string>()
            {
               { "SystemID", "*" }, { "UserName", ".\\Administrator" }, { "Password", "wrong" }, { "LocalAdmin", "on" }
            });
            // A wrong password leaves the browser on the sign-in page with the notification.
            Assert.EndsWith("/SignIn.aspx", session.Uri.AbsolutePath);
            Assert.Contains("class=\"failureNotification\">Invalid Credentials!<", html);

            // The second attempt posts back the HTML of the failed answer, so it carries the view
            // state the server just issued rather than that of a fresh page.
            html = session.PostBack("SignIn.aspx", html, "LoginButton", new Dictionary<string, string>()
            {
               { "SystemID", "*" }, { "UserName", ".\\Administrator" }, { "Password", "admin" }, { "LocalAdmin", "on" }
            });
            Assert.EndsWith("/CustomerPortal.aspx", session.Uri.AbsolutePath);
            Assert.Contains("Local Admin Mode: Administrator", html);
         }
      }

      [Fact]
      public void SignOutEndsThePortalSession()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            // The name contains '$', so PortalSession.Name uses it as it is; it is a master page
            // control outside the content placeholder.
            session.PostBack("CustomerPortal.aspx", session.Get("CustomerPortal.aspx"), "ctl00$SignOut");
            Assert.EndsWith("/SignIn.aspx", session.Uri.AbsolutePath);

            // After sign-out the old cookie no longer opens the portal; the get is redirected to
            // sign-in.
            session.Get("CustomerPortal.aspx");
            Assert.EndsWith("/SignIn.aspx", session.Uri.AbsolutePath);
         }
      }

      [Fact]
      public void ASystemIsCreatedEditedAndRemoved()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.PostBack("CustomerPortal.aspx", session.Get("CustomerPortal.aspx"), "AddServiceInstance");
            Assert.EndsWith("/ServiceInstanceDetail.aspx", session.Uri.AbsolutePath);
            // Only the three text boxes are overridden; every other field goes back as the
            // new-system form rendered it.
            html = session.PostBack("ServiceInstanceDetail.aspx?command=new", html, "btnAddSvcInstance", new Dictionary<string, string>()
            {
               { "TextBoxSystemID", "portal-new" }, { "TextBoxWeltadorInstallationID", "TEST" }, { "TextBoxApplicationServerURL", "http://localhost:58080" }
            });
            // Saving a new system redirects to edit mode for it and creates its Downloads folder
            // under the web root.
            Assert.Equal("?command=edit&system_id=portal-new", session.Uri.Query);
            Assert.True(Directory.Exists(Path.Combine(mServer.WebRoot, "Downloads", "portal-new")));

            // Posts the edit form from the create step's answer, changing only the ERP server URL.
            session.PostBack("ServiceInstanceDetail.aspx?command=edit&system_id=portal-new", html, "btnAddSvcInstance", new Dictionary<string, string>()
            {
               { "TextBoxApplicationServerURL", "http://erp.example:58080" }
            });
            html = session.Get("CustomerPortal.aspx");
            // The grid row holds system ID, installation ID and URL as adjacent cells in that
            // order.
            Assert.Contains("<td>portal-new</td><td>TEST</td><td>http://erp.example:58080</td>", html);

            // Finds the first __doPostBack after the portal-new cell whose argument is REMOVE$n
            // (quotes are HTML-encoded as &#39;). Without Singleline the dot stops at a newline,
            // so the row and its link must be on one line.
            string remove = Regex.Match(html, "<td>portal-new</td>.*?__doPostBack\\(&#39;[^&]*&#39;,&#39;(REMOVE\\$\\d+)&#39;\\)").Groups[1].Value;
            // The grid is the event target and REMOVE$n the argument, just as the row's link would
            // send them.
            html = session.PostBack("CustomerPortal.aspx", html, "GridViewInstallData", null, remove);
            // The first step only answers with a confirmation dialog script; nothing is deleted
            // yet.
            Assert.Contains("ConfirmDialog(this, 'Customer Portal','Are you sure you want to delete the System: portal-new ?','');", html);
            // Confirming is a get of command=remove, which deletes the system and its Downloads
            // folder and redirects to the portal.
            html = session.Get("ServiceInstanceDetail.aspx?command=remove");
            Assert.EndsWith("/CustomerPortal.aspx", session.Uri.AbsolutePath);
            Assert.DoesNotContain("portal-new", html);
            Assert.False(Directory.Exists(Path.Combine(mServer.WebRoot, "Downloads", "portal-new")));
         }
      }

      [Fact]
      public void PingTellsWhetherTheErpServerUrlAnswers()
      {
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string page = "ServiceInstanceDetail.aspx?command=edit&system_id=" + ServerFixture.SYSTEM_ID;
            string html = session.Get(page);

            // Both pings post back the same HTML, so each starts from the same view state. The
            // server's own URL answers and shows Success; the loopback address on port 9 is
            // expected not to.
            Assert.Contains(">Success</span>", session.PostBack(page, html, "Button3", new Dictionary<string, string>() { { "TextBoxApplicationServerURL", mServer.Url } }));
            Assert.DoesNotContain(">Success</span>", session.PostBack(page, html, "Button3", new Dictionary<string, string>() { { "TextBoxApplicationServerURL", "http://127.0.0.1:9/" } }));
         }
      }

      [Fact]
      public void ThePendingDeviceAlertNamesTheSystemsWithDevicesToApprove()
      {
         // The pending device and the approval setting are written straight to the database, not
         // through the portal.
         InstanceAppDeviceRegisterDataSource devices = new InstanceAppDeviceRegisterDataSource();
         ServiceInstanceDataSource systems = new ServiceInstanceDataSource();
         ServiceInstance system = systems.Get(ServerFixture.SYSTEM_ID);
         InstanceAppDeviceRegister pending = InstanceAppDeviceRegister.CreateInstanceAppDeviceRegister(0, system.service_instance_id,
            "ExampleApp", "PORTAL", "portal-device", DeviceApprovalStatus.PendingApproval.ToString(), CloudadminDataSource.NowUtc, "SYSTEM", "Android", "OS: Android - 13.");
         devices.Insert(pending);
         system.device_approval = DeviceApprovalUsage.AppBased.ToString(); // the alert is for systems that use device approval
         systems.Update(system);
         try
         {
            using (PortalSession session = PortalSession.SignIn(mServer))
            {
               // The alert names the system and links to its approval page by system ID.
               string html = session.Get("CustomerPortal.aspx");

               Assert.Contains("New Devices to be Approved", html);
               Assert.Contains("DeviceApproval.aspx?systemId=" + ServerFixture.SYSTEM_ID, html);
            }
         }
         finally
         {
            // The system is read again before device_approval is reset to null, and the
            // registration is deleted even when an assertion failed.
            devices.Delete(pending);
            system = systems.Get(ServerFixture.SYSTEM_ID);
            system.device_approval = null;
            systems.Update(system);
         }
      }

      [Fact]
      public void EnablingAnAppVersionSwitchesOffTheOtherMinorVersion()
      {
         InstanceAppConfigurationDataSource configurations = new InstanceAppConfigurationDataSource();
         // Inserts 1.0.1 disabled next to a 1.0.0 configuration that the later assertions require
         // to exist.
         configurations.Insert("ExampleApp", "1.0.1", ServerFixture.SYSTEM_ID, null, false);
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            try
            {
               // The command is a get whose answer is a redirect; Redirect returns its target
               // without following it.
               string redirect = session.Redirect("CustomerPortal.aspx?command=enableAppVersion&appName=ExampleApp&version=1.0.1&systemID=" + ServerFixture.SYSTEM_ID);

               Assert.EndsWith("AppConfig.aspx?command=refresh&system_id=" + ServerFixture.SYSTEM_ID, redirect);
               // A new context makes the following reads come from the database, not from entities
               // the old context already held before the server changed them.
               CloudadminDataSource.Context = new cloudadminEntities();
               Assert.True(configurations.Get("ExampleApp", "1.0.1", ServerFixture.SYSTEM_ID).enabled);
               // Enabling 1.0.1 switched 1.0.0 off.
               Assert.False(configurations.Get("ExampleApp", "1.0.0", ServerFixture.SYSTEM_ID).enabled);

               // a version with no other minor version beside it is enabled on its own
               configurations.Insert("ExampleApp", "2.0.0", ServerFixture.SYSTEM_ID, null, false);
               session.Redirect("CustomerPortal.aspx?command=enableAppVersion&appName=ExampleApp&version=2.0.0&systemID=" + ServerFixture.SYSTEM_ID);
               CloudadminDataSource.Context = new cloudadminEntities();
               Assert.True(configurations.Get("ExampleApp", "2.0.0", ServerFixture.SYSTEM_ID).enabled);
            }
            finally
            {
               // Back to 1.0.0 the same way, so that the server's loaded configurations follow.
               session.Redirect("CustomerPortal.aspx?command=enableAppVersion&appName=ExampleApp&version=1.0.0&systemID=" + ServerFixture.SYSTEM_ID);
               // Fresh context, so that the lookups used for the deletes see the server's changes.
               CloudadminDataSource.Context = new cloudadminEntities();
               configurations.Delete(configurations.Get("ExampleApp", "1.0.1", ServerFixture.SYSTEM_ID));
               // 2.0.0 is missing if the try block failed before inserting it, hence the null
               // check.
               InstanceAppConfiguration lone = configurations.Get("ExampleApp", "2.0.0", ServerFixture.SYSTEM_ID);
               if (lone != null)
               {
                  configurations.Delete(lone);
               }
            }
         }
      }

      [Fact]
      public void DownloadsListsTheClientInstallersOfEachSystem()
      {
         string installer = Path.Combine(mServer.WebRoot, "Downloads", ServerFixture.SYSTEM_ID, "portal-client.apk");
         // Writing here needs the fixture system's Downloads folder to exist; the file is deleted
         // in finally.
         File.WriteAllText(installer, "apk");
         try
         {
            // The session is never signed in: the downloads page and its files open without
            // sign-in.
            using (PortalSession session = new PortalSession(mServer))
            {
               string html = session.Get("Downloads.aspx");

               Assert.Contains("<h4>" + ServerFixture.SYSTEM_ID + "</h4><h5>Android Apps</h5><ul><li><a href=\"Downloads/" + ServerFixture.SYSTEM_ID + "/portal-client.apk\">", html);
               // The link serves the file's bytes as written.
               Assert.Equal("apk", session.Get("Downloads/" + ServerFixture.SYSTEM_ID + "/portal-client.apk"));
            }
         }
         finally
         {
            File.Delete(installer);
         }
      }
   }
}
