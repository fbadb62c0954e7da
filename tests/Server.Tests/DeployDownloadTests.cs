/*
 * Tests two admin-portal flows against the running server: deploying the example app's metadata to
 * the ERP, which is confirmed by querying the ERP database, and downloading an app version the
 * cloud offers into the web root's Apps folder. Both tests get the shared server fixture through
 * the constructor and sign in with PortalSession. The download test borrows DeviceLogCloudTests'
 * CloudStandIn and LoneCloudSystem, so a freshly registered and approved system exists before the
 * download page is read. Other test classes also use Psql to read the database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ExampleApp;
using Xunit;

namespace Weltador.TouchApps.OnPremise.ServerRole.Tests
{
   /// <summary>
   /// The admin portal's metadata deployment to the ERP (AppConfig) and the app download from the WELTADOR Cloud
   /// (its stand-in, stubs/WeltadorCloud, that start-server.sh runs at CloudBaseUrl) on the running server.
   /// </summary>
   [Collection("Server")]
   public class DeployDownloadTests
   {
      private readonly ServerFixture mServer;

      public DeployDownloadTests(ServerFixture server)
      {
         mServer = server;
      }

      [Fact]
      public void DeployMetaTellsTheErpTheAppVersionsMetadata()
      {
         // Removing the app's version rows as the database administrator first means the final
         // check can pass only if this deployment writes them, not an earlier run.
         Psql("postgres", "DELETE FROM mobile_application_version_tab WHERE app_name = 'ExampleApp'");
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = AppConfigTests.DeployMeta(session);

            Assert.Contains("ShowMessage(this, 'Deploy Meta','Deployment completed successfully.');", html);
         }
         // psql's unaligned, tuples-only output prints a PostgreSQL boolean true as t. The version
         // asked about is the example assembly's own version.
         Assert.Equal("t", Psql("alain", "SELECT managemobileapplication.isappmetadeployed('ExampleApp', '" + typeof(ExampleOrder).Assembly.GetName().Version + "')"));
      }

      [Fact]
      public void AnAppVersionOfferedByTheCloudIsDownloadedIntoTheAppsFolder()
      {
         // The example assembly is placed under build/cloud-apps/ExampleApp/2.0.0 of the fixture
         // root, and the download is expected as ExampleApp.2.0.0.dll in the web root's Apps
         // folder.
         string offered = Path.Combine(mServer.Root, "build", "cloud-apps", "ExampleApp", "2.0.0");
         string downloaded = Path.Combine(mServer.WebRoot, "Apps", "ExampleApp.2.0.0.dll");
         try
         {
            Directory.CreateDirectory(offered);
            File.Copy(typeof(ExampleOrder).Assembly.Location, Path.Combine(offered, "ExampleApp.dll"), true);

            using (DeviceLogCloudTests.CloudStandIn cloud = new DeviceLogCloudTests.CloudStandIn(mServer))
            using (DeviceLogCloudTests.LoneCloudSystem system = new DeviceLogCloudTests.LoneCloudSystem("downloadtests"))
            using (PortalSession session = PortalSession.SignIn(mServer))
            {
               // The new system is registered and then approved in the cloud service before the
               // download page is read, so that the page has a connected system to list versions
               // for.
               session.PostBack("CloudConnectionRegistration.aspx", session.Get("CloudConnectionRegistration.aspx"), "ButtonRegister",
                  new Dictionary<string, string>() { { "DropDownListSystems", system.SystemID } });
               cloud.Approve(system.SystemID);

               string html = session.Get("AppResourceDownload.aspx");
               // The checkbox id is the content prefix with each $ turned into _, followed by the
               // app name, an underscore and the version.
               Assert.Contains("id=\"" + PortalSession.CONTENT.Replace('$', '_') + "ExampleApp_2.0.0\"", html);

               session.PostBack("AppResourceDownload.aspx", html, "ButtonDownload", new Dictionary<string, string>() { { "ExampleApp_2.0.0", "on" } });
            }

            Assert.True(File.Exists(downloaded), "The app version is not in the web root's Apps folder.");
         }
         finally
         {
            // File.Delete ignores a missing file, so cleanup after a failed download still goes on
            // to remove the offered folder.
            File.Delete(downloaded);
            Directory.Delete(offered, true);
         }
      }

      /// <summary>Runs a query on the ERP's database as the PostgreSQL user (alain, or postgres as administrator) and returns its answer.</summary>
      internal static string Psql(string user, string query)
      {
         // The postgres role is reached by running psql as that operating-system user through
         // runuser. Any other role connects over TCP to 127.0.0.1. -X skips the psqlrc file, and
         // -q with -tA leaves only bare values, so a one-row, one-column query prints just its
         // value.
         ProcessStartInfo start = user == "postgres"
            ? new ProcessStartInfo("runuser", "-u postgres -- psql -X -q -tA -d weltador_erp -c \"" + query + "\"")
            : new ProcessStartInfo("psql", "-X -q -tA -h 127.0.0.1 -U " + user + " -d weltador_erp -c \"" + query + "\"");
         start.UseShellExecute = false;
         start.RedirectStandardOutput = true;
         start.RedirectStandardError = true;
         // The password given is the role's own name; only the TCP connection uses it.
         start.EnvironmentVariables["PGPASSWORD"] = user;
         using (Process process = Process.Start(start))
         {
            // Standard output is read to the end before waiting for exit, so a large answer cannot
            // fill the pipe and leave psql blocked.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, "psql failed: " + process.StandardError.ReadToEnd());
            // Trim drops psql's trailing newline. A query with no rows gives an empty string,
            // which the push test polls on.
            return output.Trim();
         }
      }
   }
}
