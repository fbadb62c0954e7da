/*
 * Maps one transaction log row to an Entity Framework object. It has an integer key, a timestamp
 * and six required strings, plus eight optional columns: seven strings and one nullable integer.
 * The factory takes every required value and stores each one through its property setter. Every
 * setter runs the same sequence: partial hook, change-tracker notice, validation and storage,
 * notice, then hook. Required strings are checked for null as they are assigned, so a missing
 * value fails at once. The optional columns accept null and stay null on a factory-built object,
 * since the factory never touches them.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="TransactionLog")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class TransactionLog : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new TransactionLog object.
        /// </summary>
        /// <param name="tx_log_id">Initial value of the tx_log_id property.</param>
        /// <param name="timestamp">Initial value of the timestamp property.</param>
        /// <param name="user_id">Initial value of the user_id property.</param>
        /// <param name="application_name">Initial value of the application_name property.</param>
        /// <param name="application_id">Initial value of the application_id property.</param>
        /// <param name="client_platform">Initial value of the client_platform property.</param>
        /// <param name="transaction_desc">Initial value of the transaction_desc property.</param>
        /// <param name="cloud_installation_id">Initial value of the cloud_installation_id property.</param>
        public static TransactionLog CreateTransactionLog(global::System.Int32 tx_log_id, global::System.DateTime timestamp, global::System.String user_id, global::System.String application_name, global::System.String application_id, global::System.String client_platform, global::System.String transaction_desc, global::System.String cloud_installation_id)
        {
            // Takes the key, the timestamp and the six required strings, in that order. The six
            // strings share one type, so swapping two arguments, such as application_name and
            // application_id, still compiles and is stored without complaint.
            TransactionLog transactionLog = new TransactionLog();
            // The key goes in first. Passing 0 skips every step of the key setter, because the new
            // object already holds 0.
            transactionLog.tx_log_id = tx_log_id;
            transactionLog.timestamp = timestamp;
            // If this string or any later one is null, its setter throws. The half-filled object
            // is then dropped together with the values already set.
            transactionLog.user_id = user_id;
            transactionLog.application_name = application_name;
            transactionLog.application_id = application_id;
            transactionLog.client_platform = client_platform;
            transactionLog.transaction_desc = transaction_desc;
            transactionLog.cloud_installation_id = cloud_installation_id;
            // The returned object belongs to no context, and the eight optional columns are still
            // null. The caller must add it to a context before anything is saved.
            return transactionLog;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 tx_log_id
        {
            get
            {
                return _tx_log_id;
            }
            set
            {
                // Same-value guard: re-assigning 15 over 15 raises nothing. A new value goes on to
                // ReportPropertyChanging, where Entity Framework refuses key changes on an entity
                // attached to a context.
                if (_tx_log_id != value)
                {
                    // This partial hook receives the incoming key while the old one is still in
                    // place. It does nothing unless another part of this partial class implements
                    // it.
                    Ontx_log_idChanging(value);
                    // Records the pending change with the tracker before the field moves. The
                    // matching ReportPropertyChanged below relies on this.
                    ReportPropertyChanging("tx_log_id");
                    _tx_log_id = StructuralObject.SetValidValue(value, "tx_log_id");
                    ReportPropertyChanged("tx_log_id");
                    Ontx_log_idChanged();
                }
            }
        }
        /// <summary>
        /// Holds 0 on a new object, and the guard above compares against it.
        /// </summary>
        private global::System.Int32 _tx_log_id;
        partial void Ontx_log_idChanging(global::System.Int32 value);
        partial void Ontx_log_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime timestamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                OntimestampChanging(value);
                ReportPropertyChanging("timestamp");
                // The timestamp is stored as given, with no check on range, kind or time zone. An
                // object built with new and never assigned keeps DateTime.MinValue.
                _timestamp = StructuralObject.SetValidValue(value, "timestamp");
                ReportPropertyChanged("timestamp");
                // Runs only after both notices, so an implementation reads the timestamp already
                // stored.
                OntimestampChanged();
            }
        }
        private global::System.DateTime _timestamp;
        partial void OntimestampChanging(global::System.DateTime value);
        partial void OntimestampChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String user_id
        {
            get
            {
                return _user_id;
            }
            set
            {
                // No equality check here, so even the same user id, when re-assigned, is announced
                // as a change.
                Onuser_idChanging(value);
                ReportPropertyChanging("user_id");
                // Passing false makes null throw a ConstraintException after the changing notice.
                // The field keeps its previous value and no changed notice follows.
                _user_id = StructuralObject.SetValidValue(value, false, "user_id");
                ReportPropertyChanged("user_id");
                Onuser_idChanged();
            }
        }
        private global::System.String _user_id;
        partial void Onuser_idChanging(global::System.String value);
        partial void Onuser_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String application_name
        {
            get
            {
                return _application_name;
            }
            set
            {
                Onapplication_nameChanging(value);
                ReportPropertyChanging("application_name");
                // The same null rule applies to application_name, application_id, client_platform,
                // transaction_desc and cloud_installation_id. Each row must therefore carry all
                // six strings.
                _application_name = StructuralObject.SetValidValue(value, false, "application_name");
                ReportPropertyChanged("application_name");
                Onapplication_nameChanged();
            }
        }
        private global::System.String _application_name;
        partial void Onapplication_nameChanging(global::System.String value);
        partial void Onapplication_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String application_id
        {
            get
            {
                return _application_id;
            }
            set
            {
                Onapplication_idChanging(value);
                ReportPropertyChanging("application_id");
                _application_id = StructuralObject.SetValidValue(value, false, "application_id");
                ReportPropertyChanged("application_id");
                Onapplication_idChanged();
            }
        }
        private global::System.String _application_id;
        partial void Onapplication_idChanging(global::System.String value);
        partial void Onapplication_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String client_platform
        {
            get
            {
                return _client_platform;
            }
            set
            {
                Onclient_platformChanging(value);
                ReportPropertyChanging("client_platform");
                // The client platform is free text, and this class checks no list of platforms.
                _client_platform = StructuralObject.SetValidValue(value, false, "client_platform");
                ReportPropertyChanged("client_platform");
                Onclient_platformChanged();
            }
        }
        private global::System.String _client_platform;
        partial void Onclient_platformChanging(global::System.String value);
        partial void Onclient_platformChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String transaction_desc
        {
            get
            {
                return _transaction_desc;
            }
            set
            {
                Ontransaction_descChanging(value);
                ReportPropertyChanging("transaction_desc");
                // The description has no length or content check in this class, so any non-null
                // string is kept.
                _transaction_desc = StructuralObject.SetValidValue(value, false, "transaction_desc");
                ReportPropertyChanged("transaction_desc");
                Ontransaction_descChanged();
            }
        }
        private global::System.String _transaction_desc;
        partial void Ontransaction_descChanging(global::System.String value);
        partial void Ontransaction_descChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String cloud_installation_id
        {
            get
            {
                return _cloud_installation_id;
            }
            set
            {
                Oncloud_installation_idChanging(value);
                ReportPropertyChanging("cloud_installation_id");
                // The last required string and the last value the factory assigns. A null here
                // throws after every other argument has been stored.
                _cloud_installation_id = StructuralObject.SetValidValue(value, false, "cloud_installation_id");
                ReportPropertyChanged("cloud_installation_id");
                Oncloud_installation_idChanged();
            }
        }
        private global::System.String _cloud_installation_id;
        partial void Oncloud_installation_idChanging(global::System.String value);
        partial void Oncloud_installation_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String application_version
        {
            get
            {
                return _application_version;
            }
            set
            {
                Onapplication_versionChanging(value);
                ReportPropertyChanging("application_version");
                // From here on the string columns pass true, so null is stored and these optional
                // values can stay unset.
                _application_version = StructuralObject.SetValidValue(value, true, "application_version");
                ReportPropertyChanged("application_version");
                Onapplication_versionChanged();
            }
        }
        private global::System.String _application_version;
        partial void Onapplication_versionChanging(global::System.String value);
        partial void Onapplication_versionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String application_transaction_id
        {
            get
            {
                return _application_transaction_id;
            }
            set
            {
                Onapplication_transaction_idChanging(value);
                ReportPropertyChanging("application_transaction_id");
                // Kept as text alongside the integer key. Nothing here ties it to tx_log_id or
                // checks that it is unique.
                _application_transaction_id = StructuralObject.SetValidValue(value, true, "application_transaction_id");
                ReportPropertyChanged("application_transaction_id");
                Onapplication_transaction_idChanged();
            }
        }
        private global::System.String _application_transaction_id;
        partial void Onapplication_transaction_idChanging(global::System.String value);
        partial void Onapplication_transaction_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String platform_version
        {
            get
            {
                return _platform_version;
            }
            set
            {
                Onplatform_versionChanging(value);
                ReportPropertyChanging("platform_version");
                // Optional, like the application version above. The two are set independently, and
                // neither is derived from the other.
                _platform_version = StructuralObject.SetValidValue(value, true, "platform_version");
                ReportPropertyChanged("platform_version");
                Onplatform_versionChanged();
            }
        }
        private global::System.String _platform_version;
        partial void Onplatform_versionChanging(global::System.String value);
        partial void Onplatform_versionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String vendor_id
        {
            get
            {
                return _vendor_id;
            }
            set
            {
                Onvendor_idChanging(value);
                ReportPropertyChanging("vendor_id");
                // vendor_id and client_vendor_id below are separate optional columns, and each is
                // stored without being compared to the other.
                _vendor_id = StructuralObject.SetValidValue(value, true, "vendor_id");
                ReportPropertyChanged("vendor_id");
                Onvendor_idChanged();
            }
        }
        private global::System.String _vendor_id;
        partial void Onvendor_idChanging(global::System.String value);
        partial void Onvendor_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String client_vendor_id
        {
            get
            {
                return _client_vendor_id;
            }
            set
            {
                Onclient_vendor_idChanging(value);
                ReportPropertyChanging("client_vendor_id");
                _client_vendor_id = StructuralObject.SetValidValue(value, true, "client_vendor_id");
                ReportPropertyChanged("client_vendor_id");
                Onclient_vendor_idChanged();
            }
        }
        private global::System.String _client_vendor_id;
        partial void Onclient_vendor_idChanging(global::System.String value);
        partial void Onclient_vendor_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String resource
        {
            get
            {
                return _resource;
            }
            set
            {
                OnresourceChanging(value);
                ReportPropertyChanging("resource");
                // Any string or null is accepted for the resource.
                _resource = StructuralObject.SetValidValue(value, true, "resource");
                ReportPropertyChanged("resource");
                OnresourceChanged();
            }
        }
        private global::System.String _resource;
        partial void OnresourceChanging(global::System.String value);
        partial void OnresourceChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String cloud_application_version
        {
            get
            {
                return _cloud_application_version;
            }
            set
            {
                Oncloud_application_versionChanging(value);
                ReportPropertyChanging("cloud_application_version");
                // Kept apart from application_version, which also holds text. A value here does
                // not change that column and is not checked against it.
                _cloud_application_version = StructuralObject.SetValidValue(value, true, "cloud_application_version");
                ReportPropertyChanged("cloud_application_version");
                Oncloud_application_versionChanged();
            }
        }
        private global::System.String _cloud_application_version;
        partial void Oncloud_application_versionChanging(global::System.String value);
        partial void Oncloud_application_versionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> service_instance_id
        {
            get
            {
                return _service_instance_id;
            }
            set
            {
                Onservice_instance_idChanging(value);
                ReportPropertyChanging("service_instance_id");
                // The nullable Int32 overload returns its value unchanged, so null, 0 and negative
                // values are all stored. The assignment still goes through the same notices as the
                // string columns.
                _service_instance_id = StructuralObject.SetValidValue(value, "service_instance_id");
                ReportPropertyChanged("service_instance_id");
                Onservice_instance_idChanged();
            }
        }
        /// <summary>
        /// Starts as null on every new object, including one made by the factory.
        /// </summary>
        private Nullable<global::System.Int32> _service_instance_id;
        partial void Onservice_instance_idChanging(Nullable<global::System.Int32> value);
        partial void Onservice_instance_idChanged();

        #endregion

    }
}
