using System;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Weltador.Cloud.AdminDb
{
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class cloudadminEntities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new cloudadminEntities object using the connection string found in the 'cloudadminEntities' section of the application configuration file.
        /// </summary>
        public cloudadminEntities() : base("name=cloudadminEntities", "cloudadminEntities")
        {
            // All three constructors enable lazy loading before running OnContextCreated, so a
            // partial implementation sees the option already set. Navigation properties then load
            // on first access.
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new cloudadminEntities object.
        /// </summary>
        public cloudadminEntities(string connectionString) : base(connectionString, "cloudadminEntities")
        {
            // The string must be an entity connection string that names the model metadata, or a
            // "name=" reference to one. A plain database connection string is not enough.
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new cloudadminEntities object.
        /// </summary>
        public cloudadminEntities(EntityConnection connection) : base(connection, "cloudadminEntities")
        {
            // "cloudadminEntities" is the default container name, so queries may name entity sets
            // without a container prefix.
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }
        #endregion
    
        #region Partial Methods
    
        /// <summary>
        /// Without an implementation in another part of this partial class, the compiler removes
        /// this method and its calls.
        /// </summary>
        partial void OnContextCreated();
    
        #endregion
    
        #region ObjectSet Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ServiceInstance> service_instance_tab
        {
            get
            {
                // Each ObjectSet is created on first access and cached for the life of this
                // context, so later accesses return the same instance with its current settings.
                if ((_service_instance_tab == null))
                {
                    // The string is the entity set name in the model, not the property name.
                    // Renaming the property is fine, but changing the string breaks the mapping.
                    _service_instance_tab = base.CreateObjectSet<ServiceInstance>("service_instance_tab");
                }
                return _service_instance_tab;
            }
        }
        private ObjectSet<ServiceInstance> _service_instance_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ServiceOrder> service_order_tab
        {
            get
            {
                if ((_service_order_tab == null))
                {
                    _service_order_tab = base.CreateObjectSet<ServiceOrder>("service_order_tab");
                }
                return _service_order_tab;
            }
        }
        private ObjectSet<ServiceOrder> _service_order_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TransactionLog> transaction_log_tab
        {
            get
            {
                if ((_transaction_log_tab == null))
                {
                    _transaction_log_tab = base.CreateObjectSet<TransactionLog>("transaction_log_tab");
                }
                return _transaction_log_tab;
            }
        }
        private ObjectSet<TransactionLog> _transaction_log_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TransactionOrder> transaction_order_tab
        {
            get
            {
                if ((_transaction_order_tab == null))
                {
                    _transaction_order_tab = base.CreateObjectSet<TransactionOrder>("transaction_order_tab");
                }
                return _transaction_order_tab;
            }
        }
        private ObjectSet<TransactionOrder> _transaction_order_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CloudAdminManagement> cloud_admin_management_tab
        {
            get
            {
                if ((_cloud_admin_management_tab == null))
                {
                    _cloud_admin_management_tab = base.CreateObjectSet<CloudAdminManagement>("cloud_admin_management_tab");
                }
                return _cloud_admin_management_tab;
            }
        }
        private ObjectSet<CloudAdminManagement> _cloud_admin_management_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<InstanceAppConfiguration> instance_app_configuration_tab
        {
            get
            {
                if ((_instance_app_configuration_tab == null))
                {
                    _instance_app_configuration_tab = base.CreateObjectSet<InstanceAppConfiguration>("instance_app_configuration_tab");
                }
                return _instance_app_configuration_tab;
            }
        }
        private ObjectSet<InstanceAppConfiguration> _instance_app_configuration_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Vendor> vendor_tab
        {
            get
            {
                if ((_vendor_tab == null))
                {
                    _vendor_tab = base.CreateObjectSet<Vendor>("vendor_tab");
                }
                return _vendor_tab;
            }
        }
        private ObjectSet<Vendor> _vendor_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TransactionLogView> transaction_log
        {
            get
            {
                if ((_transaction_log == null))
                {
                    _transaction_log = base.CreateObjectSet<TransactionLogView>("transaction_log");
                }
                return _transaction_log;
            }
        }
        private ObjectSet<TransactionLogView> _transaction_log;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<TransactionLogSummary> transaction_log_summary
        {
            get
            {
                if ((_transaction_log_summary == null))
                {
                    _transaction_log_summary = base.CreateObjectSet<TransactionLogSummary>("transaction_log_summary");
                }
                return _transaction_log_summary;
            }
        }
        private ObjectSet<TransactionLogSummary> _transaction_log_summary;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CloudApp> app_tab
        {
            get
            {
                if ((_app_tab == null))
                {
                    _app_tab = base.CreateObjectSet<CloudApp>("app_tab");
                }
                return _app_tab;
            }
        }
        private ObjectSet<CloudApp> _app_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerApprovedVendor> customer_approved_vendor_tab
        {
            get
            {
                if ((_customer_approved_vendor_tab == null))
                {
                    _customer_approved_vendor_tab = base.CreateObjectSet<CustomerApprovedVendor>("customer_approved_vendor_tab");
                }
                return _customer_approved_vendor_tab;
            }
        }
        private ObjectSet<CustomerApprovedVendor> _customer_approved_vendor_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CloudAppVersion> app_version_tab
        {
            get
            {
                if ((_app_version_tab == null))
                {
                    _app_version_tab = base.CreateObjectSet<CloudAppVersion>("app_version_tab");
                }
                return _app_version_tab;
            }
        }
        private ObjectSet<CloudAppVersion> _app_version_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerAppInfo> customer_app_info
        {
            get
            {
                if ((_customer_app_info == null))
                {
                    _customer_app_info = base.CreateObjectSet<CustomerAppInfo>("customer_app_info");
                }
                return _customer_app_info;
            }
        }
        private ObjectSet<CustomerAppInfo> _customer_app_info;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CloudAppVersionDownloadLog> cloud_app_version_download_log_tab
        {
            get
            {
                if ((_cloud_app_version_download_log_tab == null))
                {
                    _cloud_app_version_download_log_tab = base.CreateObjectSet<CloudAppVersionDownloadLog>("cloud_app_version_download_log_tab");
                }
                return _cloud_app_version_download_log_tab;
            }
        }
        private ObjectSet<CloudAppVersionDownloadLog> _cloud_app_version_download_log_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<InstanceAppDeviceRegister> instance_app_device_register_tab
        {
            get
            {
                if ((_instance_app_device_register_tab == null))
                {
                    _instance_app_device_register_tab = base.CreateObjectSet<InstanceAppDeviceRegister>("instance_app_device_register_tab");
                }
                return _instance_app_device_register_tab;
            }
        }
        private ObjectSet<InstanceAppDeviceRegister> _instance_app_device_register_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<InstanceAppApprovalConfiguration> instance_app_approval_configuration_tab
        {
            get
            {
                if ((_instance_app_approval_configuration_tab == null))
                {
                    _instance_app_approval_configuration_tab = base.CreateObjectSet<InstanceAppApprovalConfiguration>("instance_app_approval_configuration_tab");
                }
                return _instance_app_approval_configuration_tab;
            }
        }
        private ObjectSet<InstanceAppApprovalConfiguration> _instance_app_approval_configuration_tab;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Organization> organization_tab
        {
            get
            {
                if ((_organization_tab == null))
                {
                    _organization_tab = base.CreateObjectSet<Organization>("organization_tab");
                }
                return _organization_tab;
            }
        }
        private ObjectSet<Organization> _organization_tab;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<OrganizationUser> organization_user_tab
        {
            get
            {
                if ((_organization_user_tab == null))
                {
                    _organization_user_tab = base.CreateObjectSet<OrganizationUser>("organization_user_tab");
                }
                return _organization_user_tab;
            }
        }
        private ObjectSet<OrganizationUser> _organization_user_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ClientSession> client_session_tab
        {
            get
            {
                if ((_client_session_tab == null))
                {
                    _client_session_tab = base.CreateObjectSet<ClientSession>("client_session_tab");
                }
                return _client_session_tab;
            }
        }
        private ObjectSet<ClientSession> _client_session_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UplinkSession> uplink_session_tab
        {
            get
            {
                if ((_uplink_session_tab == null))
                {
                    _uplink_session_tab = base.CreateObjectSet<UplinkSession>("uplink_session_tab");
                }
                return _uplink_session_tab;
            }
        }
        private ObjectSet<UplinkSession> _uplink_session_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<AppUpdateStatus> app_update_status_tab
        {
            get
            {
                if ((_app_update_status_tab == null))
                {
                    _app_update_status_tab = base.CreateObjectSet<AppUpdateStatus>("app_update_status_tab");
                }
                return _app_update_status_tab;
            }
        }
        private ObjectSet<AppUpdateStatus> _app_update_status_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<FailedAuthentication> failed_authentication_tab
        {
            get
            {
                if ((_failed_authentication_tab == null))
                {
                    _failed_authentication_tab = base.CreateObjectSet<FailedAuthentication>("failed_authentication_tab");
                }
                return _failed_authentication_tab;
            }
        }
        private ObjectSet<FailedAuthentication> _failed_authentication_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UserAuthenticating> user_authenticating_tab
        {
            get
            {
                if ((_user_authenticating_tab == null))
                {
                    _user_authenticating_tab = base.CreateObjectSet<UserAuthenticating>("user_authenticating_tab");
                }
                return _user_authenticating_tab;
            }
        }
        private ObjectSet<UserAuthenticating> _user_authenticating_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<SystemLog> system_log_tab
        {
            get
            {
                if ((_system_log_tab == null))
                {
                    _system_log_tab = base.CreateObjectSet<SystemLog>("system_log_tab");
                }
                return _system_log_tab;
            }
        }
        private ObjectSet<SystemLog> _system_log_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Upload> upload_tab
        {
            get
            {
                if ((_upload_tab == null))
                {
                    _upload_tab = base.CreateObjectSet<Upload>("upload_tab");
                }
                return _upload_tab;
            }
        }
        private ObjectSet<Upload> _upload_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<AppServerSession> app_server_session_tab
        {
            get
            {
                if ((_app_server_session_tab == null))
                {
                    // Because this instance is cached, the MergeOption that
                    // AppServerSessionDataSource.Get sets here applies to its next query through
                    // the same property. It stays in force until it is restored.
                    _app_server_session_tab = base.CreateObjectSet<AppServerSession>("app_server_session_tab");
                }
                return _app_server_session_tab;
            }
        }
        private ObjectSet<AppServerSession> _app_server_session_tab;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UserAuthentication> user_authentication_tab
        {
            get
            {
                if ((_user_authentication_tab == null))
                {
                    _user_authentication_tab = base.CreateObjectSet<UserAuthentication>("user_authentication_tab");
                }
                return _user_authentication_tab;
            }
        }
        private ObjectSet<UserAuthentication> _user_authentication_tab;

        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the service_instance_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToservice_instance_tab(ServiceInstance serviceInstance)
        {
            // AddObject marks the entity Added; the row is inserted only on the next SaveChanges.
            // The set name must match the model, as with CreateObjectSet.
            base.AddObject("service_instance_tab", serviceInstance);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the service_order_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToservice_order_tab(ServiceOrder serviceOrder)
        {
            base.AddObject("service_order_tab", serviceOrder);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the transaction_log_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTotransaction_log_tab(TransactionLog transactionLog)
        {
            base.AddObject("transaction_log_tab", transactionLog);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the transaction_order_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTotransaction_order_tab(TransactionOrder transactionOrder)
        {
            base.AddObject("transaction_order_tab", transactionOrder);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the cloud_admin_management_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTocloud_admin_management_tab(CloudAdminManagement cloudAdminManagement)
        {
            base.AddObject("cloud_admin_management_tab", cloudAdminManagement);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the instance_app_configuration_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToinstance_app_configuration_tab(InstanceAppConfiguration instanceAppConfiguration)
        {
            base.AddObject("instance_app_configuration_tab", instanceAppConfiguration);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the vendor_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTovendor_tab(Vendor vendor)
        {
            base.AddObject("vendor_tab", vendor);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the transaction_log EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTotransaction_log(TransactionLogView transactionLogView)
        {
            base.AddObject("transaction_log", transactionLogView);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the transaction_log_summary EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTotransaction_log_summary(TransactionLogSummary transactionLogSummary)
        {
            base.AddObject("transaction_log_summary", transactionLogSummary);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the app_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToapp_tab(CloudApp cloudApp)
        {
            base.AddObject("app_tab", cloudApp);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the customer_approved_vendor_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTocustomer_approved_vendor_tab(CustomerApprovedVendor customerApprovedVendor)
        {
            base.AddObject("customer_approved_vendor_tab", customerApprovedVendor);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the app_version_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToapp_version_tab(CloudAppVersion cloudAppVersion)
        {
            base.AddObject("app_version_tab", cloudAppVersion);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the customer_app_info EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTocustomer_app_info(CustomerAppInfo customerAppInfo)
        {
            base.AddObject("customer_app_info", customerAppInfo);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the cloud_app_version_download_log_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTocloud_app_version_download_log_tab(CloudAppVersionDownloadLog cloudAppVersionDownloadLog)
        {
            base.AddObject("cloud_app_version_download_log_tab", cloudAppVersionDownloadLog);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the instance_app_device_register_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToinstance_app_device_register_tab(InstanceAppDeviceRegister instanceAppDeviceRegister)
        {
            base.AddObject("instance_app_device_register_tab", instanceAppDeviceRegister);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the instance_app_approval_configuration_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToinstance_app_approval_configuration_tab(InstanceAppApprovalConfiguration instanceAppApprovalConfiguration)
        {
            base.AddObject("instance_app_approval_configuration_tab", instanceAppApprovalConfiguration);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the organization_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToorganization_tab(Organization organization)
        {
            base.AddObject("organization_tab", organization);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the organization_user_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToorganization_user_tab(OrganizationUser organizationUser)
        {
            base.AddObject("organization_user_tab", organizationUser);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the client_session_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToclient_session_tab(ClientSession clientSession)
        {
            base.AddObject("client_session_tab", clientSession);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the uplink_session_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTouplink_session_tab(UplinkSession uplinkSession)
        {
            base.AddObject("uplink_session_tab", uplinkSession);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the app_update_status_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToapp_update_status_tab(AppUpdateStatus appUpdateStatus)
        {
            base.AddObject("app_update_status_tab", appUpdateStatus);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the failed_authentication_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTofailed_authentication_tab(FailedAuthentication failedAuthentication)
        {
            base.AddObject("failed_authentication_tab", failedAuthentication);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the user_authenticating_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTouser_authenticating_tab(UserAuthenticating userAuthenticating)
        {
            base.AddObject("user_authenticating_tab", userAuthenticating);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the system_log_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTosystem_log_tab(SystemLog systemLog)
        {
            base.AddObject("system_log_tab", systemLog);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the upload_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToupload_tab(Upload upload)
        {
            base.AddObject("upload_tab", upload);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the app_server_session_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToapp_server_session_tab(AppServerSession appServerSession)
        {
            // This matches app_server_session_tab.AddObject, which
            // AppServerSessionDataSource.Insert uses.
            base.AddObject("app_server_session_tab", appServerSession);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the user_authentication_tab EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTouser_authentication_tab(UserAuthentication userAuthentication)
        {
            base.AddObject("user_authentication_tab", userAuthentication);
        }
        #endregion
        #region Function Imports
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="pFromAppName">No Metadata Documentation available.</param>
        /// <param name="pFromAppVersion">No Metadata Documentation available.</param>
        /// <param name="pToAppName">No Metadata Documentation available.</param>
        /// <param name="pToAppVersion">No Metadata Documentation available.</param>
        /// <param name="pSystemID">No Metadata Documentation available.</param>
        /// <param name="pDisableOldVersion">No Metadata Documentation available.</param>
        public int sp_CopyConfigurations(string pFromAppName, string pFromAppVersion, string pToAppName, string pToAppVersion, string pSystemID, Nullable<global::System.Boolean> pDisableOldVersion)
        {
            // A null argument becomes a parameter created with only a type, which carries no value
            // and is sent as a database null. Every parameter name must match the function
            // import's parameter names.
            ObjectParameter pFromAppNameParameter;
            if ((pFromAppName != null))
            {
                pFromAppNameParameter = new ObjectParameter("pFromAppName", pFromAppName);
            }
            else
            {
                pFromAppNameParameter = new ObjectParameter("pFromAppName", typeof(string));
            }
            ObjectParameter pFromAppVersionParameter;
            if ((pFromAppVersion != null))
            {
                pFromAppVersionParameter = new ObjectParameter("pFromAppVersion", pFromAppVersion);
            }
            else
            {
                pFromAppVersionParameter = new ObjectParameter("pFromAppVersion", typeof(string));
            }
            ObjectParameter pToAppNameParameter;
            if ((pToAppName != null))
            {
                pToAppNameParameter = new ObjectParameter("pToAppName", pToAppName);
            }
            else
            {
                pToAppNameParameter = new ObjectParameter("pToAppName", typeof(string));
            }
            ObjectParameter pToAppVersionParameter;
            if ((pToAppVersion != null))
            {
                pToAppVersionParameter = new ObjectParameter("pToAppVersion", pToAppVersion);
            }
            else
            {
                pToAppVersionParameter = new ObjectParameter("pToAppVersion", typeof(string));
            }
            ObjectParameter pSystemIDParameter;
            if ((pSystemID != null))
            {
                pSystemIDParameter = new ObjectParameter("pSystemID", pSystemID);
            }
            else
            {
                pSystemIDParameter = new ObjectParameter("pSystemID", typeof(string));
            }
            ObjectParameter pDisableOldVersionParameter;
            // A null pDisableOldVersion is likewise sent as a typed null Boolean, not as false.
            if (pDisableOldVersion.HasValue)
            {
                pDisableOldVersionParameter = new ObjectParameter("pDisableOldVersion", pDisableOldVersion);
            }
            else
            {
                pDisableOldVersionParameter = new ObjectParameter("pDisableOldVersion", typeof(global::System.Boolean));
            }
            // Returns the affected-row count that ExecuteFunction reports for the stored
            // procedure.
            return base.ExecuteFunction("sp_CopyConfigurations", pFromAppNameParameter, pFromAppVersionParameter, pToAppNameParameter, pToAppVersionParameter, pSystemIDParameter, pDisableOldVersionParameter);
        }
        #endregion
    }

    #endregion
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="AppServerSession")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class AppServerSession : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new AppServerSession object.
        /// </summary>
        /// <param name="systemID">Initial value of the SystemID property.</param>
        /// <param name="startingUtc">Initial value of the StartingUtc property.</param>
        public static AppServerSession CreateAppServerSession(global::System.String systemID, global::System.DateTime startingUtc)
        {
            // The factory sets only the two non-nullable properties; BaseUrl, StartedUtc and
            // AuthToken stay null until assigned.
            AppServerSession appServerSession = new AppServerSession();
            appServerSession.SystemID = systemID;
            appServerSession.StartingUtc = startingUtc;
            return appServerSession;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String SystemID
        {
            get
            {
                return _SystemID;
            }
            set
            {
                // SystemID is the entity key. Reporting a change to the key of a tracked entity
                // throws, so reassigning the same value must skip notification.
                if (_SystemID != value)
                {
                    OnSystemIDChanging(value);
                    // Changing is reported before the field is written and Changed after it. This
                    // order lets the state manager capture the original value; reversing it would
                    // record the new value as the old one.
                    ReportPropertyChanging("SystemID");
                    // Passing false forbids null, so assigning null throws.
                    _SystemID = StructuralObject.SetValidValue(value, false, "SystemID");
                    ReportPropertyChanged("SystemID");
                    OnSystemIDChanged();
                }
            }
        }
        private global::System.String _SystemID;
        private global::System.String _BaseUrl;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String BaseUrl
        {
            get
            {
                return _BaseUrl;
            }
            set
            {
                // Unlike SystemID there is no equality check here. Assigning the current value
                // still reports a change and marks the property modified on a tracked entity.
                OnBaseUrlChanging(value);
                ReportPropertyChanging("BaseUrl");
                // Passing true accepts null, matching IsNullable=true on the attribute above.
                _BaseUrl = StructuralObject.SetValidValue(value, true, "BaseUrl");
                ReportPropertyChanged("BaseUrl");
                OnBaseUrlChanged();
            }
        }

        /// <summary>
        /// StartedUtc may be null, while StartingUtc is always set by the factory.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> StartedUtc
        {
            get
            {
                return _StartedUtc;
            }
            set
            {
                OnStartedUtcChanging(value);
                ReportPropertyChanging("StartedUtc");
                _StartedUtc = StructuralObject.SetValidValue(value, "StartedUtc");
                ReportPropertyChanged("StartedUtc");
                OnStartedUtcChanged();
            }
        }
        private Nullable<global::System.DateTime> _StartedUtc;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime StartingUtc
        {
            get
            {
                return _StartingUtc;
            }
            set
            {
                OnStartingUtcChanging(value);
                ReportPropertyChanging("StartingUtc");
                _StartingUtc = StructuralObject.SetValidValue(value, "StartingUtc");
                ReportPropertyChanged("StartingUtc");
                OnStartingUtcChanged();
            }
        }
        private global::System.DateTime _StartingUtc;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String AuthToken
        {
            get
            {
                return _AuthToken;
            }
            set
            {
                // AuthToken is optional, and null is accepted.
                OnAuthTokenChanging(value);
                ReportPropertyChanging("AuthToken");
                _AuthToken = StructuralObject.SetValidValue(value, true, "AuthToken");
                ReportPropertyChanged("AuthToken");
                OnAuthTokenChanged();
            }
        }
        private global::System.String _AuthToken;

        #endregion
        #region Partial Methods

        /// <summary>
        /// These are change hooks; any left unimplemented are removed along with their calls at
        /// compile time.
        /// </summary>
        partial void OnSystemIDChanging(global::System.String value);
        partial void OnSystemIDChanged();
        partial void OnBaseUrlChanging(global::System.String value);
        partial void OnBaseUrlChanged();
        partial void OnStartedUtcChanging(Nullable<global::System.DateTime> value);
        partial void OnStartedUtcChanged();
        partial void OnStartingUtcChanging(global::System.DateTime value);
        partial void OnStartingUtcChanged();
        partial void OnAuthTokenChanging(global::System.String value);
        partial void OnAuthTokenChanged();

        #endregion
    }

    #endregion
    
}
