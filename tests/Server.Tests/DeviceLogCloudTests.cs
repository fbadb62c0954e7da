/*
 * Drives admin-portal pages as a browser would, through PortalSession, to test device approval
 * with its notification mails, the system and usage log exports, and cloud registration. Exports
 * are fetched by posting the page's form directly. Export parses the returned workbook, reading
 * the archive with Entry, a small zip reader of its own. LoneCloudSystem and CloudStandIn are
 * disposable helpers that DeployDownloadTests also uses. LoneCloudSystem inserts a fresh system
 * and blanks the cloud status of every other system until it is disposed. CloudStandIn makes sure
 * a cloud service answers at the Web.config's CloudBaseUrl, starting one when none does.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ExampleApp;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.Downlink.Interface;
using Weltador.Cloud.ObjectModel.Exceptions;
using Xunit;
using HttpMethod = System.Net.Http.HttpMethod;

namespace Weltador.TouchApps.OnPremise.ServerRole.Tests
{
   /// <summary>
   /// The admin portal's device approval, system and usage logs with their Excel exports, and the registration with
   /// the WELTADOR Cloud (its stand-in, stubs/WeltadorCloud) on the running server, through the pages as a browser
   /// uses them.
   /// </summary>
   [Collection("Server")]
   public class DeviceLogCloudTests
   {
      private readonly ServerFixture mServer;

      public DeviceLogCloudTests(ServerFixture server)
      {
         mServer = server;
      }

      [Fact]
      public void ANewDeviceIsPendingWithAMailToTheAdministratorAndDeviceApprovalRejectsOneThatIsThenRefusedWithAMailAndApprovesThePendingOnes()
      {
         // Mails are chosen by file write time, so only those written from this moment on are
         // searched. UTC matches the GetLastWriteTimeUtc that Mails compares against.
         DateTime since = DateTime.UtcNow;
         ServiceInstanceDataSource systems = new ServiceInstanceDataSource();
         ServiceInstance system = systems.Get(ServerFixture.SYSTEM_ID);
         InstanceAppDeviceRegisterDataSource register = new InstanceAppDeviceRegisterDataSource();
         // An eight-hex-digit suffix makes the device ids unique per run, so rows or mails left by
         // an earlier run cannot match the row regex or the mail search.
         string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
         // Only first is inserted into the register. second exists only in memory until its
         // sign-in, and it must have been stored by the server, because Status later reads it from
         // the database.
         InstanceAppDeviceRegister first = Pending(system, "first-" + tag), second = Pending(system, "second-" + tag);
         string page = "DeviceApproval.aspx?systemID=" + ServerFixture.SYSTEM_ID;
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            try
            {
               // AppConfig: device approval for the system, and approval required for the example app
               session.PostBack(AppConfigTests.PAGE, session.Get(AppConfigTests.PAGE), "DeviceApprovalCheckBox", new Dictionary<string, string>() { { "DeviceApprovalCheckBox", "on" } });
               ApprovalRequired(session, true);
               register.Insert(first);

               // a new device signs in: refused as pending, and the pending-approval mail naming the system is written to the pickup folder
               SignInRefused(second.device_id, CloudAuthorizationException.ErrorType.AppPendingApproval);
               Assert.Contains(Mails(since), mail => mail.Contains("for the system <b>" + ServerFixture.SYSTEM_ID + "</b> is pending approval"));

               // sorted by device (descending, the second device first): a row's command acts on the device shown in that row
               string html = session.PostBack(page, session.Get(page), "GridViewDeviceRegister", null, "Sort$device_id");
               // Singleline lets .*? span lines, from first's device cell to the nearest REJECT$n
               // postback argument after it. &#39; is the HTML-encoded quote around __doPostBack
               // arguments. If no row matches, the value is empty.
               string reject = Regex.Match(html, "<td>" + first.device_id + "</td>.*?&#39;(REJECT\\$\\d+)&#39;", RegexOptions.Singleline).Groups[1].Value;
               html = session.PostBack(page, html, "GridViewDeviceRegister", null, reject);
               // approveButton then approves the rows still pending, which is why second ends
               // Approved while first stays Rejected.
               session.PostBack(page, html, "approveButton");

               Assert.Equal(DeviceApprovalStatus.Rejected.ToString(), Status(first));
               Assert.Equal(DeviceApprovalStatus.Approved.ToString(), Status(second));

               // the rejected device signs in: refused, and the rejection mail is written to the pickup folder
               SignInRefused(first.device_id, CloudAuthorizationException.ErrorType.DeviceRejected);
               Assert.Contains(Mails(since), mail => mail.Contains(first.device_id));
            }
            finally
            {
               // Each device is looked up again by its four-part key, because second's row was
               // created by the server. A device with no stored row is skipped.
               foreach (InstanceAppDeviceRegister device in new[] { first, second })
               {
                  InstanceAppDeviceRegister stored = register.Get(system.service_instance_id, device.app_name, device.device_id, device.user_id);
                  if (stored != null)
                  {
                     register.Delete(stored);
                  }
               }
               // Approval is turned back off and the system checkbox is posted with a null value,
               // the counterpart of the on posted at the start, so later tests sign in without
               // approval.
               ApprovalRequired(session, false);
               session.PostBack(AppConfigTests.PAGE, session.Get(AppConfigTests.PAGE), "DeviceApprovalCheckBox", new Dictionary<string, string>() { { "DeviceApprovalCheckBox", null } });
            }
         }
      }

      [Fact]
      public void SystemLogExportIsAWorkbookOfTheChosenSourceOnly()
      {
         // a refused sign-in is logged from another source (Web Page)
         Assert.Throws<InvalidOperationException>(() => PortalSession.SignIn(mServer, "SARAH", "sarah"));
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.Get("SystemLogs.aspx");

            // SourceList is set only in the posted form, with no separate postback of the
            // drop-down, so the export request itself has to apply the filter.
            List<string[]> rows = Export(session, "SystemLogs.aspx", html, "Button_Export", new Dictionary<string, string>() { { "SourceList", "APPLICATIONSERVER" } });

            // Export drops only rows with no values at all, so the first row left is the header
            // row.
            Assert.Equal(new[] { "Log Date", "Category", "Source", "Message" }, rows[0]);
            Assert.Contains(rows, row => row[1] == "Sign In" && row[3].Contains("Alain Dufresne logged in"));
            // Every data row must show the chosen source, not just one; the refused sign-in above
            // adds a row from another source that this check would catch.
            Assert.All(rows.Skip(1), row => Assert.Equal("Application Server", row[2]));
         }
      }

      [Fact]
      public void UsageLogExportIsAWorkbookOfTheShownTransactions()
      {
         // One GET of order 1 as the second test user gives the usage log a transaction to show.
         mServer.Connect("SARAH", "sarah").Get(new ExampleOrder() { OrderNo = 1 });

         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.PostBack("UsageLog.aspx", session.Get("UsageLog.aspx"), "btn_generate", new Dictionary<string, string>() { { "SystemList", ServerFixture.SYSTEM_ID } });
            Assert.Contains("<td>ExampleOrder GET</td>", html);
            // The invalid date posts from the generated page's HTML; the export below also starts
            // from that generated page, not from this error answer.
            Assert.Contains("Invalid From date.", session.PostBack("UsageLog.aspx", html, "btn_generate", new Dictionary<string, string>() { { "SvrFrom", "not a date" } }));

            // An image button posts its click position as name.x and name.y. Export also sets the
            // button's own name to Export.
            List<string[]> rows = Export(session, "UsageLog.aspx", html, "btn_export", new Dictionary<string, string>() { { "btn_export.x", "1" }, { "btn_export.y", "1" } });

            // Columns are zero-based: index 1 holds the user, 6 the system and 7 the transaction
            // description.
            Assert.Equal("Transaction Description", rows[0][7]);
            Assert.Contains(rows, row => row[1] == "SARAH" && row[6] == ServerFixture.SYSTEM_ID && row[7] == "ExampleOrder GET");
         }
      }

      [Fact]
      public void CloudConnectionRegistrationSendsTheSystemToTheCloudForApproval()
      {
         ServiceInstanceDataSource systems = new ServiceInstanceDataSource();
         using (CloudStandIn cloud = new CloudStandIn(mServer))
         using (LoneCloudSystem system = new LoneCloudSystem("cloudtests"))
         using (PortalSession session = PortalSession.SignIn(mServer))
         {
            string html = session.PostBack("CloudConnectionRegistration.aspx", session.Get("CloudConnectionRegistration.aspx"), "ButtonRegister",
               new Dictionary<string, string>() { { "DropDownListSystems", system.SystemID } });
            Assert.DoesNotContain(CloudStandIn.ERROR_TITLE, html);
            // Right after registration, the admin database records RegPending for the system,
            // before the cloud approves it.
            Assert.Equal("RegPending", systems.Get(system.SystemID).service_instance_status);
            Assert.Contains("The registration with the WELTADOR Cloud is pending.", session.Get("CloudConnectionRegistration.aspx"));

            // After the cloud approves the system, the next load of the page shows it as
            // connected.
            cloud.Approve(system.SystemID);

            Assert.Contains("The System: '" + system.SystemID + "' is connected to WELTADOR Cloud.", session.Get("CloudConnectionRegistration.aspx"));
         }
      }

      /// <summary>
      /// Builds an unsaved register row with id 0 for ExampleApp and the second test user, with
      /// status PendingApproval, the current UTC time and Android client details. Callers insert it
      /// or leave it for the server to create.
      /// </summary>
      private static InstanceAppDeviceRegister Pending(ServiceInstance system, string deviceID)
      {
         return InstanceAppDeviceRegister.CreateInstanceAppDeviceRegister(0, system.service_instance_id, "ExampleApp", "SARAH", deviceID,
            DeviceApprovalStatus.PendingApproval.ToString(), CloudadminDataSource.NowUtc, "System", "Android", "OS: Android - 13. Client Version: 1.0.0.");
      }

      /// <summary>Sets AppConfig's "Approval Required" of the example app (a link that turns it over).</summary>
      private static void ApprovalRequired(PortalSession session, bool required)
      {
         string html = session.Get(AppConfigTests.PAGE);
         // Group 1 is the CSS class of ExampleApp's toggle link and group 2 its CHECK$n postback
         // argument. The code treats checkBoxButton as approval required and checkBoxButtonClicked
         // as not required.
         Match row = Regex.Match(html, "class=\"(checkBoxButton|checkBoxButtonClicked)\" href=\"javascript:__doPostBack\\(&#39;[^&]*GridViewInstanceAppApprovalConfiguration&#39;,&#39;(CHECK\\$\\d+)&#39;\\)\"[^<]*</a></td><td>ExampleApp<");
         Assert.True(row.Success, "AppConfig lists no device approval row of ExampleApp.");
         // Each click flips the setting, so the code posts only when the current state differs.
         // For example, asking for false while the class is checkBoxButton posts once.
         if ((row.Groups[1].Value == "checkBoxButton") != required)
         {
            session.PostBack(AppConfigTests.PAGE, html, "GridViewInstanceAppApprovalConfiguration", null, row.Groups[2].Value);
         }
      }

      /// <summary>Signs SARAH in to the example app from the device, and asserts that the server refuses it with the error.</summary>
      private void SignInRefused(string deviceID, CloudAuthorizationException.ErrorType error)
      {
         // Sends the sign-in a mobile client sends: authenticate:<system>^<user>^<password
         // encrypted by the fixture> in place of a session id.
         HttpRequestMessage signIn = mServer.Request(HttpMethod.Post, "resource/Weltador.Cloud.BaseResources.AuthenticationDummy?pageSize=10&page=0",
            "authenticate:" + ServerFixture.SYSTEM_ID + "^SARAH^" + mServer.EncryptPassword("sarah"));
         // The header is removed first because Headers.Add would append a second value. The new
         // value, app^device^OS^OS version^client version, tells the server which device is
         // signing in.
         signIn.Headers.Remove(WELTADORCloudHttpHeaderFields.AppInfoHeader);
         signIn.Headers.Add(WELTADORCloudHttpHeaderFields.AppInfoHeader, "ExampleApp^" + deviceID + "^Android^13^1.0.0");
         HttpResponseMessage response = mServer.Http.SendAsync(signIn).Result;

         ServerFixture.AssertRefused(response, error);
      }

      /// <summary>The HTML bodies of the mails written to the pickup folder since the time.</summary>
      private IEnumerable<string> Mails(DateTime since)
      {
         // For each .eml file written since the given time, the base64 text after the text/html
         // part header is decoded as UTF-8. The match stops at the first character that is neither
         // base64 nor whitespace. A file with no HTML part yields an empty string.
         return Directory.GetFiles(Path.Combine(mServer.Root, "build", "mail"), "*.eml").Where(mail => File.GetLastWriteTimeUtc(mail) >= since).Select(mail => Encoding.UTF8.GetString(
            Convert.FromBase64String(Regex.Match(File.ReadAllText(mail), "text/html.*?base64\\s+([A-Za-z0-9+/=\\s]+)", RegexOptions.Singleline).Groups[1].Value)));
      }

      private static string Status(InstanceAppDeviceRegister device)
      {
         // Reads the row again from the database by service instance, app, device and user, so the
         // result is the status the portal last saved.
         return new InstanceAppDeviceRegisterDataSource().Get(device.service_instance_id, device.app_name, device.device_id, device.user_id).status;
      }

      /// <summary>Posts the page's form as a click on the export button and reads the cells of the workbook it answers with.</summary>
      private List<string[]> Export(PortalSession session, string page, string html, string button, Dictionary<string, string> values)
      {
         // Starts from the form fields in the page's HTML. Names given in short form are mapped to
         // their full names through PortalSession.Name before being set.
         Dictionary<string, string> fields = PortalSession.Fields(html);
         // Giving the button a value in the post is what makes the server treat the request as a
         // click on that button.
         fields[PortalSession.Name(button)] = "Export";
         foreach (KeyValuePair<string, string> value in values)
         {
            fields[PortalSession.Name(value.Key)] = value.Value;
         }
         // The form is posted with the session's HttpClient directly rather than through PostBack,
         // and the binary answer is read as a workbook.
         HttpResponseMessage response = session.Http.PostAsync(mServer.Url + "/" + page, new FormUrlEncodedContent(fields)).Result;
         Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", response.Content.Headers.ContentType.MediaType);
         byte[] workbook = response.Content.ReadAsByteArrayAsync().Result;
         XNamespace main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
         // Shared strings are kept in order, because cells refer to them by index. si.Value joins
         // all the text runs of an entry.
         List<string> strings = XDocument.Load(Entry(workbook, "xl/sharedStrings.xml")).Descendants(main + "si").Select(si => si.Value).ToList();
         // A cell whose t attribute is s holds an index into the shared strings; any other cell
         // gives its v text, or null when it has none. Rows with only nulls are dropped. Missing
         // cells are not padded, so column indexes hold only when the sheet writes every cell.
         return XDocument.Load(Entry(workbook, "xl/worksheets/sheet1.xml")).Descendants(main + "row")
            .Select(row => row.Elements(main + "c").Select(c => (string)c.Attribute("t") == "s" ? strings[(int)c.Element(main + "v")] : (string)c.Element(main + "v")).ToArray())
            .Where(row => row.Any(value => value != null)).ToList();
      }

      /// <summary>One file of a zip archive (found through its central directory; stored or deflated).</summary>
      private static Stream Entry(byte[] zip, string name)
      {
         // The end-of-central-directory record takes at least 22 bytes, so the search starts there
         // and walks back past any archive comment until it finds the record's signature.
         int end = zip.Length - 22;
         while (BitConverter.ToInt32(zip, end) != 0x06054b50)
         {
            end--;
         }
         // Offset 16 of that record gives the start of the central directory and offset 10 its
         // entry count. Each central header is 46 fixed bytes followed by the name, the extra
         // field and the comment, whose lengths move entry to the next header.
         for (int entry = BitConverter.ToInt32(zip, end + 16), i = 0; i < BitConverter.ToUInt16(zip, end + 10); i++)
         {
            int nameLength = BitConverter.ToUInt16(zip, entry + 28);
            if (System.Text.Encoding.UTF8.GetString(zip, entry + 46, nameLength) == name)
            {
               int local = BitConverter.ToInt32(zip, entry + 42);
               // The data starts after the local header's 30 fixed bytes plus its own name and
               // extra lengths, which can differ from the central header's. The compressed size at
               // central offset 20 bounds the stream.
               int start = local + 30 + BitConverter.ToUInt16(zip, local + 26) + BitConverter.ToUInt16(zip, local + 28);
               Stream data = new MemoryStream(zip, start, BitConverter.ToInt32(zip, entry + 20));
               // Method 8 is deflate, which is wrapped for decompression; any other method is
               // returned as raw bytes, which fits stored entries.
               return BitConverter.ToUInt16(zip, entry + 10) == 8 ? new DeflateStream(data, CompressionMode.Decompress) : data;
            }
            entry += 46 + nameLength + BitConverter.ToUInt16(zip, entry + 30) + BitConverter.ToUInt16(zip, entry + 32);
         }
         throw new FileNotFoundException(name + " is not in the workbook.");
      }

      /// <summary>
      /// A new system of the fixture's customer, the only one with a cloud status (the portal registers and downloads
      /// for one system at a time); on Dispose it is removed with its app configurations and the other systems get
      /// their statuses back.
      /// </summary>
      internal sealed class LoneCloudSystem : IDisposable
      {
         public readonly string SystemID;
         private readonly ServiceInstanceDataSource mSystems = new ServiceInstanceDataSource();
         /// <summary>
         /// Systems that had a cloud status at construction, with those statuses kept in memory so
         /// Dispose can restore them.
         /// </summary>
         private readonly List<ServiceInstance> mRegistered;

         public LoneCloudSystem(string prefix)
         {
            ServiceInstance fixtureSystem = mSystems.Get(ServerFixture.SYSTEM_ID);
            SystemID = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Uses the fixture system's service order, so the new system belongs to the same
            // customer. It starts with no status, and the fixture system's uplink certificate is
            // copied onto it.
            ServiceInstance system = ServiceInstance.CreateServiceInstance(0, fixtureSystem.service_order_id, "CLOUD", SystemID, 0, 0);
            system.uplink_certificate = fixtureSystem.uplink_certificate;
            mRegistered = mSystems.Select().Where(s => s.service_instance_status != null).ToList();
            try
            {
               foreach (ServiceInstance other in mRegistered)
               {
                  other.service_instance_status = null;
                  mSystems.Update(other);
               }
               mSystems.Insert(system);
            }
            catch
            {
               // Dispose restores the statuses cleared so far and then rethrows. Insert is the
               // last step, so a failure leaves no new row to remove.
               Dispose();
               throw;
            }
         }

         public void Dispose()
         {
            // The system is looked up by id, so a constructor that failed, or a row already gone,
            // is handled by the null check. The system's app configurations are deleted before the
            // system itself.
            ServiceInstance stored = mSystems.Get(SystemID);
            if (stored != null)
            {
               InstanceAppConfigurationDataSource configurations = new InstanceAppConfigurationDataSource();
               foreach (InstanceAppConfiguration configuration in configurations.SelectForSystemId(SystemID).ToList())
               {
                  configurations.Delete(configuration);
               }
               mSystems.Delete(stored);
            }
            foreach (ServiceInstance other in mRegistered)
            {
               // Each row is read again and only its saved status is written back, so other
               // columns changed in the meantime are kept.
               ServiceInstance current = mSystems.Get(other.cloud_installation_id);
               current.service_instance_status = other.service_instance_status;
               mSystems.Update(current);
            }
         }
      }

      /// <summary>
      /// The WELTADOR Cloud stand-in at the server's CloudBaseUrl: the one running there, or one started for the test
      /// (with the customer of the fixture's system) and stopped afterwards.
      /// </summary>
      internal sealed class CloudStandIn : IDisposable
      {
         /// <summary>
         /// The portal's title for a failed cloud call; the registration test asserts that it is
         /// absent.
         /// </summary>
         public const string ERROR_TITLE = "Cloud Connection Error";
         private readonly HttpClient mHttp = new HttpClient();
         private readonly Process mProcess;
         private readonly string mUrl;
         /// <summary>
         /// mProcess and mData are set only when this instance starts a process; both stay null
         /// when a service was already answering.
         /// </summary>
         private readonly string mData;

         public CloudStandIn(ServerFixture server)
         {
            // Takes the value of the add element keyed CloudBaseUrl and trims any trailing slash,
            // so paths are appended with exactly one slash.
            XElement setting = XDocument.Load(Path.Combine(server.WebRoot, "Web.config")).Descendants("add")
               .FirstOrDefault(a => (string)a.Attribute("key") == "CloudBaseUrl");
            Assert.True(setting != null, "The web root's Web.config has no CloudBaseUrl setting.");
            mUrl = ((string)setting.Attribute("value")).TrimEnd('/');
            // When a service already answers, nothing is started, and Dispose leaves that service
            // running.
            if (Answers())
            {
               return;
            }
            mData = Path.Combine(Path.GetTempPath(), "weltador-cloud-" + Guid.NewGuid().ToString("N") + ".json");
            // The process runs under mono with a fresh temporary data file, the URL with one slash
            // added back, and the customer name of the fixture's system.
            mProcess = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --url {1}/ --data \"{2}\" --customer \"WELTADOR Customer ID\"",
               Path.Combine(server.Root, "build", "bin", "WeltadorCloud", "Debug", "WeltadorCloud.exe"), mUrl, mData)) { UseShellExecute = false });
            // Polls up to 50 times, 200 ms apart, about ten seconds. The constructor returns even
            // if the service never answers, so later calls are what fail.
            for (int i = 0; i < 50 && !Answers(); i++)
            {
               System.Threading.Thread.Sleep(200);
            }
         }

         public void Approve(string systemID)
         {
            // EnsureSuccessStatusCode makes a failed approval fail the test at once.
            mHttp.PostAsync(mUrl + "/admin/approve?SystemID=" + systemID, new StringContent("")).Result.EnsureSuccessStatusCode();
         }

         private bool Answers()
         {
            try
            {
               // Any status other than 200 counts as not ready. A connection failure surfaces from
               // .Result as an AggregateException and also counts as not ready.
               return mHttp.GetAsync(mUrl + "/admin/usage").Result.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch (AggregateException)
            {
               return false;
            }
         }

         public void Dispose()
         {
            // Only a process this instance started is killed, awaited and disposed, and then its
            // data file is deleted.
            if (mProcess != null)
            {
               mProcess.Kill();
               mProcess.WaitForExit();
               mProcess.Dispose();
               File.Delete(mData);
            }
            mHttp.Dispose();
         }
      }
   }
}
