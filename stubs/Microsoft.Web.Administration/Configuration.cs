// Stand-in for IIS's Microsoft.Web.Administration (a site's configuration): a section is the element of
// that name under the site's element of the ServerManager's XML file (for example <appSettings> with
// <add key=".." value=".."/> entries).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The configuration of a site.
    /// </summary>
    public sealed class Configuration
    {
        private readonly XElement site;

        internal Configuration(XElement site)
        {
            this.site = site;
        }

        /// <summary>
        /// The section of that name (an empty one when the site has none).
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath)
        {
            return new ConfigurationSection(site.Element(sectionPath) ?? new XElement(sectionPath));
        }
    }

    /// <summary>
    /// A configuration section.
    /// </summary>
    public sealed class ConfigurationSection
    {
        private readonly XElement element;

        internal ConfigurationSection(XElement element)
        {
            this.element = element;
        }

        /// <summary>The entries of the section.</summary>
        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(element);
        }
    }

    /// <summary>
    /// The entries of a configuration section.
    /// </summary>
    public sealed class ConfigurationElementCollection : ElementCollection<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XElement element)
            : base(element, "add", e => new ConfigurationElement(e))
        {
        }
    }

    /// <summary>
    /// One configuration entry.
    /// </summary>
    public sealed class ConfigurationElement
    {
        private readonly XElement element;

        internal ConfigurationElement(XElement element)
        {
            this.element = element;
        }

        /// <summary>The value of an attribute, or null.</summary>
        public object this[string attributeName]
        {
            get { return (string)element.Attribute(attributeName); }
        }
    }
}
