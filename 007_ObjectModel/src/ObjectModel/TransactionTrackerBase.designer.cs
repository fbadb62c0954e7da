namespace Weltador.Cloud.ObjectModel
{
    using System;

    public class TransactionTrackerBase
    {

        /// <summary>
        /// Gets the name of the client application tracked by this transaction tracker
        /// </summary>
        public string ClientApplicationName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the version of the client application tracked by this transaction tracker 
        /// </summary>
        public string ClientApplicationVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the version of the cloud application tracked by this transaction tracker 
        /// </summary>
        public string CloudApplicationVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a globally unique identifier for the client application tracked by this transaction tracker 
        /// </summary>
        public string ClientApplicationId
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the operating system of the client application tracked by this transaction tracker 
        /// </summary>
        public string ClientOS
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the operating system version of the client application tracked by this transaction tracker 
        /// </summary>
        public string ClientOSVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the unique identifier of the application runtime providing the context for this tracked transaction.
        /// </summary>
        public string SystemId
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the integer identifier of the weltador cloud service instance.
        /// </summary>
        public int ServiceInstanceId
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value of 1 if the application runtime operates in "test system" mode.
        /// </summary>
        public byte TestSystem
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the application user identifier that is the target of the tracked transaction.
        /// </summary>
        public string Username
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the WELTADOR component that owns the application for which transactions are being tracked
        /// </summary>
        public string Vendor
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the vendor of the client application tracked by this transaction tracker
        /// </summary>
        public string ClientVendor
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the application entity to whom the tracked transaction relates
        /// </summary>
        public string Resource
        {
            get;
            private set;
        }

        /// <summary>
        /// Set the client application information for this transaction tracker
        /// </summary>
        public void SetClientInfo(ClientInfo info)
        {
            ClientApplicationId = info.ApplicationId;
            ClientApplicationName = info.AppName;
            ClientApplicationVersion = info.AppVersion;
            ClientOS = info.OS;
            ClientOSVersion = info.OSversion;
            ClientVendor = info.ClientAppVendor;
        }

        /// <summary>
        /// Set the weltador cloud authentication information for this transaction tracker
        /// </summary>
        public void SetAuthentication(int serviceInstanceId, string systemId, string username, byte testSystem)
        {
            ServiceInstanceId = serviceInstanceId;
            SystemId = systemId;
            Username = username;
            TestSystem = testSystem;
        }

        /// <summary>
        /// Set the tracking transaction in terms of application and target resource
        /// </summary>
        public void SetApp(App app, string resource)
        {
            if (app != null)
            {
                Vendor = app.Vendor;
                CloudApplicationVersion = app.Version;
            }
            this.Resource = resource;
        }

        /// <summary>
        /// Publish the details of the tracked transaction communicating outcome and duration 
        /// </summary>
        public virtual void SetCloudTransactionCompleted(string txName)
        {
        }

        public virtual void SetCloudTransactionCompleted(string txName, TimeSpan timeLimit)
        {
        }

        public virtual void SetCloudTransactionCompleted(string txName, string applicationTransactionId)
        {
        }

        public virtual void SetCloudTransactionCompleted(string txName, string applicationTransactionId, TimeSpan timeLimit)
        {
        }
    }
}
