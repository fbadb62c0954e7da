// Stand-in for IIS's Microsoft.Web.Administration (application pools): each pool is a view on its
// element of the ServerManager's XML file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The identities an application pool runs as.
    /// </summary>
    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    /// <summary>
    /// The application pools of the web server.
    /// </summary>
    public sealed class ApplicationPoolCollection : ElementCollection<ApplicationPool>
    {
        private readonly ServerManager manager;

        internal ApplicationPoolCollection(ServerManager manager, XElement element)
            : base(element, "add", p => new ApplicationPool(manager, p))
        {
            this.manager = manager;
        }

        /// <summary>The application pool of that name, or null.</summary>
        public ApplicationPool this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }

        /// <summary>
        /// Adds an application pool; like IIS it starts when committed.
        /// </summary>
        public ApplicationPool Add(string name)
        {
            if (this[name] != null)
            {
                throw new ArgumentException(String.Format("An application pool named '{0}' already exists.", name));
            }

            XElement pool = new XElement("add",
                new XAttribute("name", name),
                new XAttribute("managedRuntimeVersion", "v4.0"),
                new XAttribute("identityType", ProcessModelIdentityType.ApplicationPoolIdentity.ToString()),
                new XAttribute("state", ObjectState.Started.ToString()));
            element.Add(pool);
            return new ApplicationPool(manager, pool);
        }
    }

    /// <summary>
    /// An application pool.
    /// </summary>
    public sealed class ApplicationPool
    {
        private readonly ServerManager manager;
        private readonly XElement element;

        internal ApplicationPool(ServerManager manager, XElement element)
        {
            this.manager = manager;
            this.element = element;
        }

        public string Name
        {
            get { return (string)element.Attribute("name"); }
        }

        public string ManagedRuntimeVersion
        {
            get { return (string)element.Attribute("managedRuntimeVersion"); }
            set { element.SetAttributeValue("managedRuntimeVersion", value); }
        }

        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(element); }
        }

        public ObjectState State
        {
            get { return ServerManager.GetState(element); }
        }

        public ObjectState Start()
        {
            return manager.SetState(element, ObjectState.Started);
        }

        public ObjectState Stop()
        {
            return manager.SetState(element, ObjectState.Stopped);
        }
    }

    /// <summary>
    /// The process settings of an application pool.
    /// </summary>
    public sealed class ApplicationPoolProcessModel
    {
        private readonly XElement element;

        internal ApplicationPoolProcessModel(XElement element)
        {
            this.element = element;
        }

        public ProcessModelIdentityType IdentityType
        {
            get { return (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), (string)element.Attribute("identityType")); }
            set { element.SetAttributeValue("identityType", value.ToString()); }
        }
    }
}
