using System;
using System.Globalization;
using System.Threading;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Scripting.Execution;
using Weltador.Cloud.Scripting.Execution.Tests;
using Xunit;

namespace Weltador.Cloud.ObjectModel.Tests
{
   /// <summary>
   /// A CustomerServer deployed as 008 OnPremiseCustomerServer deploys it: its commands run through 012
   /// (ServerCommandsExecutor, FndConnectionFactory) against the ERP stand-in of stubs/Weltador.Fnd.
   /// </summary>
   internal sealed class ErpCustomerServer : CustomerServer
   {
      /// <summary>
      /// Goes into every ExecutionContext this server builds, along with mUrl.
      /// </summary>
      private readonly string mKeyContainerName;
      private readonly string mUrl;

      public ErpCustomerServer(string keyContainerName, string url)
      {
         mKeyContainerName = keyContainerName;
         mUrl = url;
      }

      /// <summary>
      /// The executor works on the collection that was passed in, and that same object is returned
      /// as the result. An ExecutionAbortException is swallowed, so the caller gets the collection
      /// back whatever state the executor left it in, not an exception.
      /// </summary>
      public override ServerCommandCollection ExecuteServerCommands(ServerCommandCollection commands)
      {
         ServerCommandsExecutor script = new ServerCommandsExecutor(commands, FndConnectionFactory.Instance);
         try
         {
            // The run-as user and client locale come from the collection itself; the key
            // container, URL and ApplicationVersion come from this server.
            script.TryExecute(new Scripting.Execution.ExecutionContext(commands.RunAs, commands.ClientLocale, mKeyContainerName, mUrl, commands, ApplicationVersion));
         }
         catch (ExecutionAbortException)
         {
         }
         return commands;
      }

      public override void InitializeUplinkComponentMap(string user)
      {
         // A null mComponents means the component info has not been loaded yet. Once it is set,
         // later calls do nothing and never reload it, whatever user they pass.
         if (mComponents == null)
         {
            UpdateComponentInfo(user);
         }
      }

      /// <summary>
      /// Sign-in and command execution are all these tests use; token and file-transfer calls
      /// throw, and the uplink status check does nothing.
      /// </summary>
      public override string AuthToken() { throw new NotSupportedException(); }
      public override void CheckUplinkStatus() { }
      public override System.IO.Stream GetFtsFile(string fileName, string ticket) { throw new NotSupportedException(); }
      public override void PutFtsFile(string fileName, System.IO.Stream data, string ticket) { throw new NotSupportedException(); }
   }

   public class CustomerServerTests : IClassFixture<KeyContainerFixture>
   {
      private readonly KeyContainerFixture mFixture;

      public CustomerServerTests(KeyContainerFixture fixture)
      {
         mFixture = fixture;
      }

      /// <summary>
      /// Locale "en-US" and device "device-1" are fixed for every test. A refused password makes
      /// AuthenticateSession throw, so SignIn returns only a signed-in server.
      /// </summary>
      private ErpCustomerServer SignIn(string user, string password, string url)
      {
         ErpCustomerServer server = new ErpCustomerServer(mFixture.KeyContainerName, url);
         server.AuthenticateSession(user, mFixture.Encrypt(password), "en-US", "device-1");
         return server;
      }

      [Fact]
      public void SignedInUserReadsComponentsAndGrantsFromTheErp()
      {
         ErpCustomerServer server = SignIn("ALAIN", "alain", "erp://om-components");
         // Must run before the version, component and grant queries below, which read the loaded
         // map.
         server.InitializeUplinkComponentMap("ALAIN");

         Assert.Equal(ApplicationVersion.APPS9, server.ApplicationVersion);
         Assert.Equal(ComponentPatchSet.CPS3, server.BasePatchSet);
         Assert.Equal(3, server.GetComponentInfo("FNDMOB").MajorVersion);
         // A component that is not installed gives null rather than an exception.
         Assert.Null(server.GetComponentInfo("NOTINSTALLED"));
         Assert.True(server.IsMethodAvailable("ALAIN", "Security_SYS.Has_System_Privilege"));
         Assert.True(server.IsViewAvailable("ALAIN", "FND_USER"));
         Assert.False(server.IsViewAvailable("ALAIN", "FND_USER_SYSTEM_PRIVILEGE_TAB"));
         Assert.True(server.IsActivityAvailable("ALAIN", "ManageMobileApplication"));
      }

      [Fact]
      public void WrongPasswordIsRefused()
      {
         CloudAuthorizationException e = Assert.Throws<CloudAuthorizationException>(() => SignIn("SARAH", "wrong", "erp://om-wrong"));

         Assert.False(string.IsNullOrEmpty(e.Message));
      }

      [Fact]
      public void ClientLocaleBecomesTheCultureOnlyWhenTheErpHasItsLanguage()
      {
         ErpCustomerServer server = SignIn("SARAH", "sarah", "erp://om-languages");
         // SetCultureInfo changes the current thread's UI culture, so the old one is saved here
         // and put back in finally for later tests on the same thread.
         CultureInfo before = Thread.CurrentThread.CurrentUICulture;
         try
         {
            // Loads the languages the ERP has; SetCultureInfo checks locales against these codes.
            server.UpdateLanguageCodes("SARAH");

            // The locale arrives with an underscore ("de_DE") and becomes the culture "de-DE".
            // "fr_FR" is not among the ERP's languages, so the call leaves the culture at "de-DE"
            // rather than switching or resetting it.
            server.SetCultureInfo("de_DE");
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);

            server.SetCultureInfo("fr_FR");
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
         }
         finally
         {
            Thread.CurrentThread.CurrentUICulture = before;
         }
      }

      [Fact]
      public void ResourceGetsItsPageFromTheErpView()
      {
         ErpCustomerServer server = SignIn("ALAIN", "alain", "erp://om-get");
         UserTestResource resource = new UserTestResource();
         resource.SetContext(server, "ALAIN", null, "en_US");

         // The view holds one row beyond the signed-in user, and that row is the single entry in
         // the page.
         ResourceList page = resource.Get(1, 1);

         Assert.Single(page);
         Assert.Equal("SARAH", ((UserTestResource)page[0]).Identity);
         Assert.Equal("Sarah Lindqvist", ((UserTestResource)page[0]).Description);
      }
   }
}
