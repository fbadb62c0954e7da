/*
 * Exercises WebDeployPackageHandler's static settings through one Server.SetParameters.xml written
 * to a temporary folder. Reading first fails while there is no WebDeployPackage folder, then fills
 * the properties from the parameters, including the parts of the connection string.
 * SaveConfiguration writes changed values back, keeps a .org copy and leaves unrelated parameters
 * alone; a password with XML special characters survives the round trip. The Installer collection
 * runs this serially with the other installer tests.
 */
using System;
using System.IO;
using TouchAppsServerInstaller;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The web deploy package's SetParameters.xml: read at start, written back by Install.
    /// </summary>
    [Collection("Installer")]
    public class WebDeployPackageTests
    {
        [Fact]
        public void ReadsTheSettingsAndSavesTheInstallersValuesBack()
        {
            // A unique folder per run, so no earlier package can be found by mistake.
            string basePath = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(basePath);
            // The working directory is process-wide, so it is restored and the folder removed in
            // finally even when an assertion fails.
            string oldDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = basePath;
            try
            {
                string error;
                Assert.False(WebDeployPackageHandler.ReadConfiguration(basePath, out error));
                Assert.StartsWith("Could not find WebDeployPackage", error);

                string package = Directory.CreateDirectory(Path.Combine(basePath, "WebDeployPackage")).FullName;
                string setParameters = Path.Combine(package, "Server.SetParameters.xml");
                File.WriteAllText(setParameters,
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<parameters>\n" +
                    "<setParameter name=\"IIS Web Application Name\" value=\"TAS\" />\n" +
                    "<setParameter name=\"cloudadminEntities-Web.config Connection String\" value=\"metadata=res://*/CloudAdmin.csdl;provider=System.Data.SqlClient;provider connection string=&quot;Data Source=db1\\SQLEXPRESS;Initial Catalog=cloudadmin;User ID=tas;Password=secret;&quot;\" />\n" +
                    "<setParameter name=\"BaseUrl\" value=\"http://server:8080\" />\n" +
                    "<setParameter name=\"Other\" value=\"kept\" />\n" +
                    "</parameters>");
                // A deploy command file is placed beside the parameters before the read that is
                // expected to succeed.
                File.WriteAllText(Path.Combine(package, "Server.deploy.cmd"), "msdeploy");

                Assert.True(WebDeployPackageHandler.ReadConfiguration(basePath, out error), error);
                Assert.Equal("TAS", WebDeployPackageHandler.ApplicationName);
                Assert.Equal(@"db1\SQLEXPRESS", WebDeployPackageHandler.ServerInstance);
                Assert.Equal("cloudadmin", WebDeployPackageHandler.DatabaseName);
                // The connection string names a user and password and no integrated security, so
                // the flag reads false.
                Assert.False(WebDeployPackageHandler.IntegratedSecurity);
                Assert.Equal("tas", WebDeployPackageHandler.UserID);
                Assert.Equal("secret", WebDeployPackageHandler.Password);
                Assert.Equal("http://server:8080", WebDeployPackageHandler.WebSiteURL);

                WebDeployPackageHandler.IntegratedSecurity = true;
                WebDeployPackageHandler.ServerInstance = "db2";
                WebDeployPackageHandler.WebSiteURL = "https://server:443";
                WebDeployPackageHandler.SaveConfiguration();

                // Saving keeps the earlier file under the same name plus ".org".
                Assert.True(File.Exists(setParameters + ".org"));
                Assert.True(WebDeployPackageHandler.ReadConfiguration(basePath, out error), error);
                Assert.True(WebDeployPackageHandler.IntegratedSecurity);
                Assert.Equal("db2", WebDeployPackageHandler.ServerInstance);
                // Values not changed before saving, like the catalog, must survive the rewrite.
                Assert.Equal("cloudadmin", WebDeployPackageHandler.DatabaseName);
                Assert.Equal("https://server:443", WebDeployPackageHandler.WebSiteURL);
                Assert.Contains("<setParameter name=\"Other\" value=\"kept\" />", File.ReadAllText(setParameters));

                WebDeployPackageHandler.IntegratedSecurity = false;
                WebDeployPackageHandler.UserID = "tas";
                // & and < must be escaped in the attribute; reading back the same text shows the
                // escaping round-trips.
                WebDeployPackageHandler.Password = "s&cr<t";
                WebDeployPackageHandler.SaveConfiguration();
                Assert.True(WebDeployPackageHandler.ReadConfiguration(basePath, out error), error);
                Assert.Equal("s&cr<t", WebDeployPackageHandler.Password);
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
                Directory.Delete(basePath, true);
            }
        }
    }
}
