// Stand-in for IIS's Microsoft.Web.Administration (sites, applications, virtual directories, bindings):
// each object is a view on its element of the ServerManager's XML file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The sites of the web server.
    /// </summary>
    public sealed class SiteCollection : ElementCollection<Site>
    {
        private readonly ServerManager manager;

        internal SiteCollection(ServerManager manager, XElement element)
            : base(element, "site", s => new Site(manager, s))
        {
            this.manager = manager;
        }

        /// <summary>The site of that name, or null.</summary>
        public Site this[string name]
        {
            get { return this.FirstOrDefault(s => s.Name == name); }
        }

        /// <summary>
        /// Adds a site with one binding and its root application, whose root virtual directory is physicalPath.
        /// Like IIS it starts when committed.
        /// </summary>
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            if (this[name] != null)
            {
                throw new ArgumentException(String.Format("A site named '{0}' already exists.", name));
            }

            int id = element.Elements("site").Select(s => (int)s.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
            XElement site = new XElement("site",
                new XAttribute("name", name),
                new XAttribute("id", id),
                new XAttribute("state", ObjectState.Started.ToString()),
                new XElement("application",
                    new XAttribute("path", "/"),
                    new XAttribute("applicationPool", "DefaultAppPool"),
                    new XElement("virtualDirectory",
                        new XAttribute("path", "/"),
                        new XAttribute("physicalPath", physicalPath))),
                new XElement("bindings",
                    new XElement("binding",
                        new XAttribute("protocol", bindingProtocol),
                        new XAttribute("bindingInformation", bindingInformation))));
            element.Add(site);
            return new Site(manager, site);
        }
    }

    /// <summary>
    /// A site of the web server.
    /// </summary>
    public sealed class Site
    {
        private readonly ServerManager manager;

        internal Site(ServerManager manager, XElement element)
        {
            this.manager = manager;
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string Name
        {
            get { return (string)Element.Attribute("name"); }
        }

        public ObjectState State
        {
            // The state comes from the state attribute of the site's element in the XML file, or
            // Unknown when that attribute is missing or unreadable; IIS instead asks its running
            // service for the site's runtime state.
            get { return ServerManager.GetState(Element); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element); }
        }

        public BindingCollection Bindings
        {
            get
            {
                XElement bindings = Element.Element("bindings");
                if (bindings == null)
                {
                    bindings = new XElement("bindings");
                    Element.Add(bindings);
                }
                return new BindingCollection(bindings);
            }
        }

        public ObjectState Start()
        {
            // Starting or stopping only rewrites the state attribute, in memory and in the saved
            // file; nothing runs or stops serving requests, as IIS's running service would.
            return manager.SetState(Element, ObjectState.Started);
        }

        public ObjectState Stop()
        {
            return manager.SetState(Element, ObjectState.Stopped);
        }
    }

    /// <summary>
    /// The applications of a site.
    /// </summary>
    public sealed class ApplicationCollection : ElementCollection<Application>
    {
        internal ApplicationCollection(XElement site)
            : base(site, "application", a => new Application(a))
        {
        }

        public Application this[int index]
        {
            get { return this.ElementAt(index); }
        }
    }

    /// <summary>
    /// An application of a site.
    /// </summary>
    public sealed class Application
    {
        private readonly XElement element;

        internal Application(XElement element)
        {
            this.element = element;
        }

        public string ApplicationPoolName
        {
            get { return (string)element.Attribute("applicationPool"); }
            set { element.SetAttributeValue("applicationPool", value); }
        }

        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(element); }
        }
    }

    /// <summary>
    /// The virtual directories of an application.
    /// </summary>
    public sealed class VirtualDirectoryCollection : ElementCollection<VirtualDirectory>
    {
        internal VirtualDirectoryCollection(XElement application)
            : base(application, "virtualDirectory", v => new VirtualDirectory(v))
        {
        }

        public VirtualDirectory this[int index]
        {
            get { return this.ElementAt(index); }
        }
    }

    /// <summary>
    /// A virtual directory of an application.
    /// </summary>
    public sealed class VirtualDirectory
    {
        private readonly XElement element;

        internal VirtualDirectory(XElement element)
        {
            this.element = element;
        }

        public string PhysicalPath
        {
            get { return (string)element.Attribute("physicalPath"); }
            set { element.SetAttributeValue("physicalPath", value); }
        }
    }

    /// <summary>
    /// The bindings of a site.
    /// </summary>
    public sealed class BindingCollection : ElementCollection<Binding>
    {
        internal BindingCollection(XElement element)
            : base(element, "binding", b => new Binding(b))
        {
        }

        /// <summary>
        /// Adds a binding ("address:port:host").
        /// </summary>
        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            XElement binding = new XElement("binding",
                new XAttribute("protocol", bindingProtocol),
                new XAttribute("bindingInformation", bindingInformation));
            element.Add(binding);
            return new Binding(binding);
        }
    }

    /// <summary>
    /// A binding of a site.
    /// </summary>
    public sealed class Binding
    {
        private readonly XElement element;

        internal Binding(XElement element)
        {
            this.element = element;
        }

        public string Protocol
        {
            get { return (string)element.Attribute("protocol"); }
        }

        public string BindingInformation
        {
            get { return (string)element.Attribute("bindingInformation"); }
        }
    }
}
