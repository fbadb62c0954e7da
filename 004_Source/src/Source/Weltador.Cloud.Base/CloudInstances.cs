using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Weltador.Cloud.Base
{
    /// <summary>
    /// This class holds CloudInstances (subclasses of CloudInstanceBase) that can be used to manage
    /// the connections to multiple WELTADOR Applications&lt;/sup&gt; Server&gt;/sup&lt;.
    /// <p>
    /// In a Cloud&gt;/sup&lt; Server&gt;/sup&lt; context, each instance object certain context information, including
    /// (but not limited to) a Customer&gt;/sup&lt; Server&gt;/sup&lt; instance. In a Downlink&gt;/sup&lt; Server&gt;/sup&lt; context,
    /// these instances will be accessed through a Repository (which is representing a certain point in time
    /// of a single WELTADOR Applications&lt;/sup&gt; Server&gt;/sup&lt;), in order to colloborate with the WELTADOR Cloud&gt;/sup&lt; Client&gt;/sup&lt;.
    /// </p>
    /// </summary>
    /// <remarks>
    /// Using ConcurrentDictionary for mCloudInstances instead of creating a lock for each use.
    /// </remarks>
    /// <typeparam name="T">Subclass of CloudInstanceBase used to manage a connection to a single WELTADOR Applications server.</typeparam>
    public class CloudInstances<T> where T : CloudInstanceBase, new()
    {
        #region Fields

        /// <summary>
        /// AddOrUpdate may run its factory and update delegates more than once for one key under
        /// contention, storing only one result. Creation and uplink checks can therefore repeat.
        /// </summary>
        private ConcurrentDictionary<string, T> mCloudInstances;

        #endregion

        /// <summary>
        /// Constructs a Downlink CloudInstances.
        /// </summary>
        public CloudInstances()
        {
            mCloudInstances = new ConcurrentDictionary<string, T>();
        }

        /// <summary>
        /// Gets a new or existing CloudInstance for the system with the provided systemId.
        /// </summary>
        /// <param name="systemId">The system id.</param>
        /// <param name="withRestart">If true, performs a restart if there's a (re-)start date</param>
        /// <returns>
        /// An existing or new CloudInstance for the provided system.
        /// </returns>
        public T GetCloudInstance(string systemId, bool withRestart = false)
        {
            // This is checked only in debug builds. In release a null systemId makes the
            // dictionary throw ArgumentNullException.
            Debug.Assert(systemId != null);

            if (withRestart)
            {
                // For an existing key the update delegate runs on every lookup, so the uplink
                // status is checked on each call, not only at creation.
                return mCloudInstances.AddOrUpdate(systemId, CreateCloudInstance, CheckCloudInstanceWithRestart);
            }
            else
            {
                return mCloudInstances.AddOrUpdate(systemId, CreateCloudInstance, CheckCloudInstance);
            }
        }

        /// <summary>
        /// Removes a specific cloud instance.
        /// </summary>
        /// <param name="cloudInstance">Cloud instance to be removed</param>
        public void RemoveCloudInstance(T cloudInstance)
        {
            // The key is kept and its value set to null, and only while it still holds this
            // instance, so a replacement stored meanwhile survives. The next lookup sees null and
            // creates a new instance.
            mCloudInstances.TryUpdate(cloudInstance.SystemId, null, cloudInstance);
        }

        /// <summary>
        /// Creates a cloudInstance object if cloudInstance doesn't exist.
        /// </summary>
        /// <param name="systemId">The system id.</param>
        /// <returns>
        /// Created cloudInstance instance.
        /// </returns>
        private static T CreateCloudInstance(string systemId)
        {
            T createdInstance = default(T);

            try
            {
                createdInstance = new T();

                // The key "DefaultCloudInstance" leaves SystemId unset.
                if (systemId != "DefaultCloudInstance")
                {
                    createdInstance.SetSystemId(systemId);
                }

                return createdInstance;
            }
            catch (Exception)
            {
                // A failing constructor is swallowed and null is stored. The next lookup then
                // tries to create the instance again.
                return default(T);
            }
        }

        /// <summary>
        /// Checks if the instance for the given system id is null. If so, creates it.
        /// </summary>
        /// <param name="systemId">The system id.</param>
        /// <returns>
        /// The existing or created cloudInstance instance.
        /// </returns>
        private static T CheckCloudInstance(string systemId, T value)
        {
            if (value == null)
            {
                return CreateCloudInstance(systemId);
            }

            // The default instance is never checked for uplink status.
            if (systemId != "DefaultCloudInstance")
            {
                // Any exception thrown here leaves the stored value unchanged and reaches the
                // caller of GetCloudInstance.
                value.CustomerServer.CheckUplinkStatus();
            }

            return value;
        }

        /// <summary>
        /// Checks the cloud instance with restart.
        /// </summary>
        /// <param name="systemId">The system identifier.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private T CheckCloudInstanceWithRestart(string systemId, T value)
        {
            if (value == null)
            {
                return CreateCloudInstance(systemId);
            }

            try
            {
                if (systemId != "DefaultCloudInstance")
                {
                    value.CustomerServer.CheckUplinkStatus();
                }

                return value;
            }
            catch (UplinkRestartedException)
            {
                // A detected uplink restart replaces the stored instance with a fresh one instead
                // of passing the exception on.
                return CreateCloudInstance(systemId);
            }
        }
    }
}
