// Stand-in for IIS's Microsoft.Web.Administration (ServerManager): instead of IIS's applicationHost.config
// and its running service it keeps the sites, their bindings and appSettings, and the application pools
// with their states in one small XML file whose path is the appSetting ApplicationHostConfigPath (relative
// to the program's folder, or absolute). A missing file is a freshly installed IIS: the
// "Default Web Site" (http *:80, under <folder of the file>/inetpub/wwwroot) and "DefaultAppPool".
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The states of a site or an application pool.
    /// </summary>
    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4
    }

    /// <summary>
    /// Gives access to the sites and application pools of the web server.
    /// </summary>
    public sealed class ServerManager
    {
        /// <summary>Name of the appSetting that holds the path of the configuration file.</summary>
        public const string PathSetting = "ApplicationHostConfigPath";

        private readonly string path;
        private readonly XDocument document;

        /// <summary>
        /// Opens the configuration file named by the appSetting ApplicationHostConfigPath.
        /// </summary>
        public ServerManager()
        {
            string setting = ConfigurationManager.AppSettings[PathSetting];
            if (String.IsNullOrEmpty(setting))
            {
                throw new InvalidOperationException(String.Format("The appSetting '{0}' (path of the web server configuration file) is not set.", PathSetting));
            }

            path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting));
            document = Load(path);
        }

        /// <summary>The sites of the web server.</summary>
        public SiteCollection Sites
        {
            get { return new SiteCollection(this, Section("sites")); }
        }

        /// <summary>The application pools of the web server.</summary>
        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(this, Section("applicationPools")); }
        }

        /// <summary>
        /// The configuration of a site (its appSettings).
        /// </summary>
        public Configuration GetWebConfiguration(string siteName)
        {
            Site site = Sites[siteName];
            if (site == null)
            {
                throw new FileNotFoundException(String.Format("The site '{0}' does not exist.", siteName));
            }

            return new Configuration(site.Element);
        }

        /// <summary>
        /// Writes the changes made through this manager into the configuration file.
        /// </summary>
        public void CommitChanges()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
        }

        private XElement Section(string name)
        {
            XElement section = document.Root.Element(name);
            if (section == null)
            {
                section = new XElement(name);
                document.Root.Add(section);
            }
            return section;
        }

        /// <summary>
        /// Sets the state of a committed site or application pool at once, in memory and in the file
        /// (like starting or stopping it in IIS, which needs no CommitChanges).
        /// </summary>
        internal ObjectState SetState(XElement element, ObjectState state)
        {
            string name = (string)element.Attribute("name");
            XDocument stored = Load(path);
            XElement storedElement = stored.Root.Descendants(element.Name).FirstOrDefault(e => (string)e.Attribute("name") == name);
            if (storedElement == null)
            {
                throw new InvalidOperationException(String.Format("'{0}' is not in the web server configuration: commit it first.", name));
            }

            storedElement.SetAttributeValue("state", state.ToString());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            stored.Save(path);
            element.SetAttributeValue("state", state.ToString());
            return state;
        }

        private static XDocument Load(string file)
        {
            if (File.Exists(file))
            {
                return XDocument.Load(file);
            }

            string wwwroot = Path.Combine(Path.GetDirectoryName(file), "inetpub", "wwwroot");
            return new XDocument(
                new XElement("applicationHost",
                    new XElement("applicationPools",
                        new XElement("add",
                            new XAttribute("name", "DefaultAppPool"),
                            new XAttribute("managedRuntimeVersion", "v4.0"),
                            new XAttribute("identityType", ProcessModelIdentityType.ApplicationPoolIdentity.ToString()),
                            new XAttribute("state", ObjectState.Started.ToString()))),
                    new XElement("sites",
                        new XElement("site",
                            new XAttribute("name", "Default Web Site"),
                            new XAttribute("id", 1),
                            new XAttribute("state", ObjectState.Started.ToString()),
                            new XElement("application",
                                new XAttribute("path", "/"),
                                new XAttribute("applicationPool", "DefaultAppPool"),
                                new XElement("virtualDirectory",
                                    new XAttribute("path", "/"),
                                    new XAttribute("physicalPath", wwwroot))),
                            new XElement("bindings",
                                new XElement("binding",
                                    new XAttribute("protocol", "http"),
                                    new XAttribute("bindingInformation", "*:80:")))))));
        }

        internal static ObjectState GetState(XElement element)
        {
            ObjectState state;
            return Enum.TryParse((string)element.Attribute("state"), out state) ? state : ObjectState.Unknown;
        }
    }
}
