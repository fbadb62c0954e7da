/*
 * Drives IISHandler against an applicationHost.xml file under an iis-test folder in the test base
 * directory, then reads that XML back to check pools, sites and bindings. The folder is deleted
 * before each test, so every test begins with no file. The Installer collection keeps these tests
 * from running in parallel with the other classes in that collection.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TouchAppsServerInstaller;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The installer's IIS step (IISHandler) against the IIS stand-in's file.
    /// </summary>
    [Collection("Installer")]
    public class IisStepTests
    {
        private const string Site = "WELTADOR Touch Apps Server";

        /// <summary>
        /// Only the path is computed here; the tests either let IISHandler create the file or write
        /// it themselves.
        /// </summary>
        private readonly string file;

        /// <summary>
        /// xUnit builds a new instance for each test, so this cleanup runs before every test.
        /// </summary>
        public IisStepTests()
        {
            // Each test starts from a freshly installed IIS (the stand-in's file is missing)
            string folder = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "iis-test");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            file = Path.Combine(folder, "applicationHost.xml");
        }

        [Fact]
        public void CreatesThePoolAndTheStoppedSiteWithItsBindingsAndFolders()
        {
            IISHandler handler = new IISHandler();
            handler.CreateAppPool(Site);
            handler.CreateSite(Site, "http", 8080);
            // The true argument adds a host name of localhost, giving binding information
            // "*:8081:localhost" instead of "*:8080:".
            handler.AddBinding(Site, "http", 8081, true);

            XElement root = XDocument.Load(file).Root;
            XElement pool = root.Element("applicationPools").Elements("add").Single(p => (string)p.Attribute("name") == Site);
            Assert.Equal("NetworkService", (string)pool.Attribute("identityType"));
            Assert.Equal("v4.0", (string)pool.Attribute("managedRuntimeVersion"));

            XElement site = root.Element("sites").Elements("site").Single(s => (string)s.Attribute("name") == Site);
            Assert.Equal("Stopped", (string)site.Attribute("state"));
            XElement application = site.Element("application");
            Assert.Equal(Site, (string)application.Attribute("applicationPool"));
            // The site folder is expected under inetpub next to the XML file, named after the
            // site.
            string sitePath = Path.Combine(Path.GetDirectoryName(file), "inetpub", Site);
            Assert.Equal(sitePath, (string)application.Element("virtualDirectory").Attribute("physicalPath"));
            Assert.Equal(new[] { "http *:8080:", "http *:8081:localhost" },
                site.Element("bindings").Elements("binding").Select(b => (string)b.Attribute("protocol") + " " + (string)b.Attribute("bindingInformation")));
            foreach (string folder in new[] { "Apps", "AppsDownload", "Log", "Downloads" })
            {
                Assert.True(Directory.Exists(Path.Combine(sitePath, folder)), folder);
            }
            // A new handler reloads the file, so this checks what was saved, not in-memory state.
            Assert.True(new IISHandler().SiteExists(Site));
        }

        [Fact]
        public void AddBindingKeepsOneBindingPerProtocolAndPort()
        {
            IISHandler handler = new IISHandler();
            handler.CreateSite(Site, "http", 8080);
            // A second http binding on 8080 is ignored, while https on the same port is added;
            // bindings stay distinct per protocol and port.
            handler.AddBinding(Site, "http", 8080);
            handler.AddBinding(Site, "https", 8080);

            Assert.Equal(new[] { "http", "https" }, new IISHandler().GetSite(Site).Bindings.Select(b => b.Protocol));
        }

        [Fact]
        public void GetAppConfigValueReadsTheSiteAppSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The file is written by hand with appSettings inside the site element, which is where
            // GetAppConfigValue is expected to look.
            File.WriteAllText(file,
                "<applicationHost><applicationPools /><sites><site name=\"" + Site + "\" state=\"Started\">" +
                "<appSettings><add key=\"BaseUrl\" value=\"http://server:8080\" /></appSettings></site></sites></applicationHost>");

            IISHandler handler = new IISHandler();
            Assert.Equal("http://server:8080", handler.GetAppConfigValue("BaseUrl", Site));
            // A key that is absent gives null rather than an exception.
            Assert.Null(handler.GetAppConfigValue("LoopbackUrl", Site));
        }
    }
}
