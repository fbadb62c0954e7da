/*
 * Each test registers its own system in an admin store. The store is a JSON file in a fresh
 * temporary folder for each run. NewSystem creates the order and instance rows, lets the test
 * adjust the settings, saves them and reloads the result. The tests then go through
 * OnPremiseCustomerServer, FailedAuthenticationDataSource, ProductionStorageUtil.AuthenticateCode
 * and DeviceManager and check the CloudAuthorizationException.ErrorID each rule raises. Distinct
 * system IDs keep the tests apart within the one shared store.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Weltador.Cloud.AdminDb;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Scripting.Execution.Tests;
using Weltador.Cloud.Utils;
using Weltador.Cloud.Utils.Tests;
using Xunit;
using ErrorType = Weltador.Cloud.ObjectModel.Exceptions.CloudAuthorizationException.ErrorType;

namespace Weltador.Cloud.Production.Tests
{
   /// <summary>
   /// The sign-in rules of the production server as the Downlink joins them: the ERP sign-in through
   /// OnPremiseCustomerServer (against the ERP stand-in of stubs/Weltador.Fnd/load-erp-seed.sh) with the
   /// system's authentication blocking, the two-factor code, and device approval, on the admin database.
   /// </summary>
   public class ProductionTests : IClassFixture<KeyContainerFixture>, IClassFixture<TasCertificateFixture>
   {
      private const string APP = "TestApp";
      private readonly KeyContainerFixture mKeys;

      /// <summary>
      /// Runs once, before the first test, so the DataDirectory is set before anything opens the
      /// store. The folder is removed recursively when the AppDomain unloads.
      /// </summary>
      static ProductionTests()
      {
         // App.config names |DataDirectory|/cloudadmin.json: a new, empty store for each run.
         string folder = Path.Combine(Path.GetTempPath(), "Production.Tests-" + Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(folder);
         AppDomain.CurrentDomain.SetData("DataDirectory", folder);
         AppDomain.CurrentDomain.DomainUnload += (sender, e) => Directory.Delete(folder, true);
      }

      public ProductionTests(KeyContainerFixture keys)
      {
         mKeys = keys;
      }

      /// <summary>A system as the admin portal registers it, its ERP server being the stand-in.</summary>
      private ServiceInstance NewSystem(string systemID, Action<ServiceInstance> configure)
      {
         // Obtain is used for both the order and the instance, then the instance is read back and
         // its settings are filled in. The configure callback runs last, so a test can override
         // the defaults set here.
         int orderID = new ServiceOrderDataSource().ObtainServiceOrderID("CUST-" + systemID);
         new ServiceInstanceDataSource().ObtainServiceInstanceID(orderID, systemID, 0, null);
         ServiceInstance system = ProductionStorageUtil.GetServiceInstance(systemID);
         system.key_container_name = mKeys.KeyContainerName;
         system.application_server_url = "erp://" + systemID; // the pool and the authentication cache are per URL
         // The version is stored as the enum member's name.
         system.uplink_ifsapp_version = ApplicationVersion.APPS9.ToString();
         configure(system);
         ProductionStorageUtil.SaveServiceInstance(system);
         // Reloads after saving, so the caller sees the stored values, including
         // service_instance_id.
         return ProductionStorageUtil.GetServiceInstance(systemID);
      }

      [Fact]
      public void ConfiguredSystemRegistersItsDownlinkUrlWithTheErp()
      {
         NewSystem("PROD.UPLINK", s => { s.weltador_user = "ALAIN"; s.weltador_password = EncryptionUtils.EncryptStringWithTASCert("alain"); });

         // the uplink registers in the background; the token is kept once UplinkServices.RegisterUplinkURL has taken it
         OnPremiseCustomerServer server = new OnPremiseCustomerServer("PROD.UPLINK");
         // Polls up to 100 times at 100 ms, about 10 seconds in all, until the background
         // registration has produced a token.
         for (int i = 0; i < 100 && server.AuthToken() == null; i++)
            Thread.Sleep(100);
         Assert.Equal(32, server.AuthToken().Length);
         Assert.Equal("http://127.0.0.1:8080/", new AppServerSessionDataSource().Get("PROD.UPLINK").BaseUrl);
      }

      [Fact]
      public void FailedSignInsAreCountedAndBlockTheUserForTheBlockDuration()
      {
         // Two failures within the window block the user for 2 seconds.
         ServiceInstance system = NewSystem("PROD.BLOCK", s => { s.authentication_block_seconds = 2; s.authentication_block_threshold = 2; });
         OnPremiseCustomerServer server = new OnPremiseCustomerServer("PROD.BLOCK");
         Action<string> signIn = password => server.AuthenticateUser(system, "SARAH", mKeys.Encrypt(password), "en-US", "device-1");
         // Passing DateTime.MinValue as the lower bound counts every failure recorded for this
         // system and user.
         Func<int> failures = () => new FailedAuthenticationDataSource().GetFailureCount("PROD.BLOCK", "SARAH", DateTime.MinValue);

         // A correct sign-in first shows that blocking is not in force before any failure. The
         // first wrong password then raises ERROR_UPLINK_AUTHENTICATION and makes the count 1.
         signIn("sarah");
         Assert.Equal(ErrorType.ERROR_UPLINK_AUTHENTICATION, Assert.Throws<CloudAuthorizationException>(() => signIn("wrong")).ErrorID);
         Assert.Equal(1, failures());
         // The second failure brings the count to the threshold of 2.
         Assert.Throws<CloudAuthorizationException>(() => signIn("wrong again"));

         // at the threshold even the right password is refused until the block duration has passed
         Assert.Equal(ErrorType.AccountLocked, Assert.Throws<CloudAuthorizationException>(() => signIn("sarah")).ErrorID);
         // Waits 2.5 s, longer than the 2 s block. The successful sign-in afterwards also clears
         // the failure count back to 0.
         Thread.Sleep(TimeSpan.FromSeconds(2.5));
         signIn("sarah");
         Assert.Equal(0, failures());
      }

      /// <summary>The code an authenticator app shows for the secret now (RFC 6238: HMAC-SHA1, 30 s, 6 digits).</summary>
      private static string AuthenticatorApp(byte[] key)
      {
         // The counter is the number of whole 30-second steps since the Unix epoch, as an 8-byte
         // value. BitConverter gives little-endian bytes on common hardware, and the reverse puts
         // them in big-endian order for the HMAC input.
         byte[] counter = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
         Array.Reverse(counter);
         byte[] hash = new HMACSHA1(key).ComputeHash(counter);
         // The low 4 bits of the last hash byte pick an offset from 0 to 15. The four bytes read
         // from there stay within the 20-byte SHA-1 hash, and masking the top byte with 0x7f keeps
         // the value non-negative.
         int offset = hash[hash.Length - 1] & 0x0f;
         int binary = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
         // Keeps the last six decimal digits and pads with zeros; a value ending in 42 gives
         // "000042".
         return (binary % 1000000).ToString("D6");
      }

      [Fact]
      public void RegisteredTwoFactorSecretRequiresTheRightCode()
      {
         int id = NewSystem("PROD.TFA", s => { }).service_instance_id;
         // No secret is registered yet, so even a well-formed code of PIN plus six digits gives
         // TfaMismatch.
         Assert.Equal(ErrorType.TfaMismatch, Assert.Throws<CloudAuthorizationException>(() => ProductionStorageUtil.AuthenticateCode(id, APP, "SARAH", "device-1", "4711123456")).ErrorID);

         // registered as 013 TfaRegistry.Put does it: PIN 4711, the secret encrypted for system, app, user and device
         TotpAuthenticator totp = new TotpAuthenticator(HashMethod.SHA1, 30, 6, 0, false);
         byte[] key = totp.GenerateKey();
         // Combines the generated key with the PIN "4711". The result is encrypted with a key and
         // IV derived from the same system, app, user and device that AuthenticateCode is later
         // called with.
         byte[] data = KeyServices.GetData(totp, key, "4711");
         byte[] secret = KeyServices.Encrypt(data, KeyServices.DeriveKey(id, APP, "SARAH", "device-1"), KeyServices.DeriveIV(id, APP, "SARAH", "device-1"));
         new UserAuthenticationDataSource().Insert(UserAuthentication.CreateUserAuthentication(id, APP, "SARAH", "device-1", CloudadminDataSource.NowUtc, secret));
         string password = AuthenticatorApp(key);
         // Raises only the last digit by one, wrapping 9 to 0: "123459" becomes "123450". The
         // result is always a different code of the same length.
         string wrong = password.Substring(0, 5) + (char)('0' + (password[5] - '0' + 1) % 10);

         // The code is sent as the PIN followed by the six authenticator digits. A null code gives
         // TfaMissingCode, and a wrong code after the right PIN gives TfaInvalidCode.
         Assert.Equal(ErrorType.TfaMissingCode, Assert.Throws<CloudAuthorizationException>(() => ProductionStorageUtil.AuthenticateCode(id, APP, "SARAH", "device-1", null)).ErrorID);
         Assert.Equal(ErrorType.TfaInvalidCode, Assert.Throws<CloudAuthorizationException>(() => ProductionStorageUtil.AuthenticateCode(id, APP, "SARAH", "device-1", "4711" + wrong)).ErrorID);
         Assert.True(ProductionStorageUtil.AuthenticateCode(id, APP, "SARAH", "device-1", "4711" + password));
      }

      [Fact]
      public void NewDeviceWaitsForApprovalAndRejectedDeviceStaysRefused()
      {
         // Device approval is switched on twice: for the system (AppBased) and, through the
         // configuration saved next, for this app.
         int id = NewSystem("PROD.DEVICE", s => s.device_approval = DeviceApprovalUsage.AppBased.ToString()).service_instance_id;
         ProductionStorageUtil.SaveInstanceAppApprovalConfiguration(InstanceAppApprovalConfiguration.CreateInstanceAppApprovalConfiguration(id, APP, true));
         // Returns null when the device is accepted; otherwise returns the ErrorID of the refusal.
         Func<string, ErrorType?> validate = device =>
         {
            ClientInfo client = new ClientInfo { AppName = APP, ApplicationId = device, OS = "Android", OSversion = "14", AppVersion = "1.0" };
            try { DeviceManager.ValidateDevice("PROD.DEVICE", client, "SARAH"); return null; }
            catch (CloudAuthorizationException e) { return e.ErrorID; }
         };

         // The first check of an unknown device gives AppPendingApproval. The second check of the
         // same device gives AppPendingApprovalMailSent, so the state moves on between calls.
         Assert.Equal(ErrorType.AppPendingApproval, validate("device-1"));
         Assert.Equal(ErrorType.AppPendingApprovalMailSent, validate("device-1"));
         DeviceManager.Approve(ProductionStorageUtil.GetInstanceAppDeviceRegister(id, APP, "device-1", "SARAH"));
         Assert.Null(validate("device-1"));

         Assert.Equal(ErrorType.AppPendingApproval, validate("device-2"));
         // After rejection the device is refused with DeviceRejected and rejection_mail_sent is
         // set. A further check still gives DeviceRejected.
         DeviceManager.Reject(ProductionStorageUtil.GetInstanceAppDeviceRegister(id, APP, "device-2", "SARAH"));
         Assert.Equal(ErrorType.DeviceRejected, validate("device-2"));
         Assert.NotNull(ProductionStorageUtil.GetInstanceAppDeviceRegister(id, APP, "device-2", "SARAH").rejection_mail_sent);
         Assert.Equal(ErrorType.DeviceRejected, validate("device-2"));
      }
   }
}
