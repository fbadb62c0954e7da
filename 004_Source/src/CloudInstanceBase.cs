using Weltador.Cloud.ObjectModel;
namespace Weltador.Cloud.Base
{
    /// <summary>
    /// Base class for all Cloud Instances, that hold information relevant to a single customer server.
    /// </summary>
    public class CloudInstanceBase
    {
        #region Fields

        private string mSystemId;
        private CustomerServer mCustomerServer;
        private AppManagerBase mAppManager;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the system Identification.
        /// </summary>
        /// <value>
        /// The system id.
        /// </value>
        public string SystemId
        {
            get
            {
                return mSystemId;
            }
        }

        /// <summary>
        /// Gets connection to customer server.
        /// </summary>
        /// <value>
        /// The customer server.
        /// </value>
        public CustomerServer CustomerServer
        {
            get
            {
                return mCustomerServer;
            }
        }

        /// <summary>
        /// Gets the cloud resource repository.
        /// </summary>
        /// <value>
        /// The cloud resource repository.
        /// </value>
        public AppManagerBase AppManager
        {
            get
            {
                return mAppManager;
            }
        }

        #endregion

        /// <summary>
        /// Subclasses build instances. CloudInstances&lt;T&gt; needs a public parameterless
        /// constructor on T, so each subclass used there must declare one.
        /// </summary>
        protected CloudInstanceBase()
        {
        }

        /// <summary>
        /// Sets the system id for this cloud instance. Should be protected or at least used
        /// with caution since it has no effect if the cloud instance is associated with the
        /// CloudInstances class instance.
        /// </summary>
        /// <param name="systemId">The system id.</param>
        public virtual void SetSystemId(string systemId)
        {
            // CloudInstances never calls this for the key "DefaultCloudInstance", so that instance
            // keeps a null SystemId unless a subclass sets it.
            mSystemId = systemId;
        }

        /// <summary>
        /// Sets the customer server.
        /// </summary>
        /// <param name="server">Customer server.</param>
        protected void SetCustomerServer(CustomerServer server)
        {
            // Only subclasses can set this. CloudServiceBase passes CustomerServer to every
            // resource it creates, and CloudInstances calls CheckUplinkStatus on it for
            // non-default instances, so it must be set by then.
            mCustomerServer = server;
        }

        /// <summary>
        /// Gets app manager.
        /// </summary>
        /// <param name="appManager">App manager.</param>
        protected void SetAppManager(AppManagerBase appManager)
        {
            // CloudServiceBase reads AppManager to instantiate every resource, so it must be set
            // before the instance serves a request.
            mAppManager = appManager;
        }
    }
}
