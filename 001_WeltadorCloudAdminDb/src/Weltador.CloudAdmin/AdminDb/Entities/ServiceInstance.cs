/*
 * Represents one service instance row as an Entity Framework entity keyed by the integer
 * service_instance_id. It holds the order id, two installation ids, a test flag, a row version,
 * uplink details, a user name and password, session bytes, status, device approval and the
 * authentication-block settings, plus a link to its ServiceOrder. Every setter takes the same
 * path: a partial hook, a changing notice to the change tracker, validation through SetValidValue,
 * a changed notice, then a second hook. The other part of this partial class reads
 * cloud_installation_id as SystemID and the two authentication_block columns as Duration and
 * Threshold, so writes here show through those members at once.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="ServiceInstance")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class ServiceInstance : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ServiceInstance object.
        /// </summary>
        /// <param name="service_instance_id">Initial value of the service_instance_id property.</param>
        /// <param name="service_order_id">Initial value of the service_order_id property.</param>
        /// <param name="weltador_installation_id">Initial value of the weltador_installation_id property.</param>
        /// <param name="cloud_installation_id">Initial value of the cloud_installation_id property.</param>
        /// <param name="is_test">Initial value of the is_test property.</param>
        /// <param name="rowversion">Initial value of the rowversion property.</param>
        public static ServiceInstance CreateServiceInstance(global::System.Int32 service_instance_id, global::System.Int32 service_order_id, global::System.String weltador_installation_id, global::System.String cloud_installation_id, global::System.Byte is_test, global::System.Int32 rowversion)
        {
            // Fills exactly the non-nullable columns and leaves every nullable one null. A new
            // instance therefore has a null Duration and Threshold, and the 900-second and
            // 5-failure defaults from the other part are not applied here. The installation-id
            // setters validate without an equality check, so a null string passed here throws at
            // once.
            ServiceInstance serviceInstance = new ServiceInstance();
            // The key setter compares before writing, and a new object's field starts at 0, so an
            // id of 0 skips the body entirely: no notices, no hooks and no validation.
            serviceInstance.service_instance_id = service_instance_id;
            serviceInstance.service_order_id = service_order_id;
            serviceInstance.weltador_installation_id = weltador_installation_id;
            serviceInstance.cloud_installation_id = cloud_installation_id;
            // is_test is a Byte rather than a bool, so any value from 0 to 255 is stored as
            // passed.
            serviceInstance.is_test = is_test;
            // rowversion is required by the factory like the other non-nullable columns and is
            // stored exactly as passed; nothing in this class increments or compares it.
            serviceInstance.rowversion = rowversion;
            return serviceInstance;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_instance_id
        {
            get
            {
                return _service_instance_id;
            }
            set
            {
                // This is the only setter in the class that compares before writing; assigning the
                // id it already holds sends nothing to the change tracker.
                if (_service_instance_id != value)
                {
                    Onservice_instance_idChanging(value);
                    // The changing notice must precede the write so the tracker can keep the
                    // original value, and the changed notice must follow it; every setter below
                    // keeps this order.
                    ReportPropertyChanging("service_instance_id");
                    // The Int32 overload of SetValidValue takes no nullability flag, because an
                    // Int32 can never be null.
                    _service_instance_id = StructuralObject.SetValidValue(value, "service_instance_id");
                    ReportPropertyChanged("service_instance_id");
                    Onservice_instance_idChanged();
                }
            }
        }
        private global::System.Int32 _service_instance_id;
        /// <summary>
        /// Hooks like these pair with every property. Another part of this class may implement
        /// them, and calls to any left unimplemented are dropped.
        /// </summary>
        partial void Onservice_instance_idChanging(global::System.Int32 value);
        partial void Onservice_instance_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_order_id
        {
            get
            {
                return _service_order_id;
            }
            set
            {
                // Neither this setter nor any after it has an equality check, so assigning the
                // current value still sends both notices and runs both hooks.
                Onservice_order_idChanging(value);
                ReportPropertyChanging("service_order_id");
                // service_order_id is stored as a plain column next to the service_order_tab link;
                // this setter does not touch the relationship manager.
                _service_order_id = StructuralObject.SetValidValue(value, "service_order_id");
                ReportPropertyChanged("service_order_id");
                Onservice_order_idChanged();
            }
        }
        private global::System.Int32 _service_order_id;
        partial void Onservice_order_idChanging(global::System.Int32 value);
        partial void Onservice_order_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String weltador_installation_id
        {
            get
            {
                return _weltador_installation_id;
            }
            set
            {
                // The changing hook sees the new value before validation, so it also runs for a
                // null that SetValidValue then rejects.
                Onweltador_installation_idChanging(value);
                ReportPropertyChanging("weltador_installation_id");
                // Passing false means a null installation id makes SetValidValue throw, after the
                // changing notice has already been sent.
                _weltador_installation_id = StructuralObject.SetValidValue(value, false, "weltador_installation_id");
                ReportPropertyChanged("weltador_installation_id");
                Onweltador_installation_idChanged();
            }
        }
        private global::System.String _weltador_installation_id;
        partial void Onweltador_installation_idChanging(global::System.String value);
        partial void Onweltador_installation_idChanged();
    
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
                // SystemID in the other part of this class returns this field directly, so a
                // change here changes SystemID too.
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
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte is_test
        {
            get
            {
                return _is_test;
            }
            set
            {
                Onis_testChanging(value);
                ReportPropertyChanging("is_test");
                _is_test = StructuralObject.SetValidValue(value, "is_test");
                ReportPropertyChanged("is_test");
                Onis_testChanged();
            }
        }
        private global::System.Byte _is_test;
        partial void Onis_testChanging(global::System.Byte value);
        partial void Onis_testChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 rowversion
        {
            get
            {
                return _rowversion;
            }
            set
            {
                OnrowversionChanging(value);
                ReportPropertyChanging("rowversion");
                // rowversion takes the same path as the other integer columns, with no flag and no
                // range check.
                _rowversion = StructuralObject.SetValidValue(value, "rowversion");
                ReportPropertyChanged("rowversion");
                OnrowversionChanged();
            }
        }
        private global::System.Int32 _rowversion;
        partial void OnrowversionChanging(global::System.Int32 value);
        partial void OnrowversionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String key_container_name
        {
            get
            {
                return _key_container_name;
            }
            set
            {
                Onkey_container_nameChanging(value);
                ReportPropertyChanging("key_container_name");
                // Passing true lets a null be stored, which clears the column; each nullable
                // string and byte-array column below uses the same flag.
                _key_container_name = StructuralObject.SetValidValue(value, true, "key_container_name");
                ReportPropertyChanged("key_container_name");
                Onkey_container_nameChanged();
            }
        }
        private global::System.String _key_container_name;
        partial void Onkey_container_nameChanging(global::System.String value);
        partial void Onkey_container_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte[] uplink_certificate
        {
            get
            {
                // Unlike the string getters, the byte-array getters pass the field through
                // GetValidValue instead of returning it directly; session_key and session_iv
                // follow the same pattern.
                return StructuralObject.GetValidValue(_uplink_certificate);
            }
            set
            {
                Onuplink_certificateChanging(value);
                ReportPropertyChanging("uplink_certificate");
                // Null is accepted here, so the certificate column is emptied by assigning null.
                _uplink_certificate = StructuralObject.SetValidValue(value, true, "uplink_certificate");
                ReportPropertyChanged("uplink_certificate");
                Onuplink_certificateChanged();
            }
        }
        private global::System.Byte[] _uplink_certificate;
        partial void Onuplink_certificateChanging(global::System.Byte[] value);
        partial void Onuplink_certificateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String uplink_ifsapp_version
        {
            get
            {
                return _uplink_ifsapp_version;
            }
            set
            {
                Onuplink_ifsapp_versionChanging(value);
                ReportPropertyChanging("uplink_ifsapp_version");
                _uplink_ifsapp_version = StructuralObject.SetValidValue(value, true, "uplink_ifsapp_version");
                ReportPropertyChanged("uplink_ifsapp_version");
                Onuplink_ifsapp_versionChanged();
            }
        }
        private global::System.String _uplink_ifsapp_version;
        partial void Onuplink_ifsapp_versionChanging(global::System.String value);
        partial void Onuplink_ifsapp_versionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String uplink_ifsapp_service_pack
        {
            get
            {
                return _uplink_ifsapp_service_pack;
            }
            set
            {
                Onuplink_ifsapp_service_packChanging(value);
                ReportPropertyChanging("uplink_ifsapp_service_pack");
                _uplink_ifsapp_service_pack = StructuralObject.SetValidValue(value, true, "uplink_ifsapp_service_pack");
                ReportPropertyChanged("uplink_ifsapp_service_pack");
                Onuplink_ifsapp_service_packChanged();
            }
        }
        private global::System.String _uplink_ifsapp_service_pack;
        partial void Onuplink_ifsapp_service_packChanging(global::System.String value);
        partial void Onuplink_ifsapp_service_packChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String uplink_url
        {
            get
            {
                return _uplink_url;
            }
            set
            {
                Onuplink_urlChanging(value);
                ReportPropertyChanging("uplink_url");
                // uplink_url is kept as a plain string; no URI parsing or format check is done
                // when it is set.
                _uplink_url = StructuralObject.SetValidValue(value, true, "uplink_url");
                ReportPropertyChanged("uplink_url");
                Onuplink_urlChanged();
            }
        }
        private global::System.String _uplink_url;
        partial void Onuplink_urlChanging(global::System.String value);
        partial void Onuplink_urlChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String uplink_version
        {
            get
            {
                return _uplink_version;
            }
            set
            {
                Onuplink_versionChanging(value);
                ReportPropertyChanging("uplink_version");
                _uplink_version = StructuralObject.SetValidValue(value, true, "uplink_version");
                ReportPropertyChanged("uplink_version");
                Onuplink_versionChanged();
            }
        }
        private global::System.String _uplink_version;
        partial void Onuplink_versionChanging(global::System.String value);
        partial void Onuplink_versionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> uplink_connection_time
        {
            get
            {
                return _uplink_connection_time;
            }
            set
            {
                Onuplink_connection_timeChanging(value);
                ReportPropertyChanging("uplink_connection_time");
                // The Nullable<DateTime> overload of SetValidValue takes no flag, and null is
                // stored as null.
                _uplink_connection_time = StructuralObject.SetValidValue(value, "uplink_connection_time");
                ReportPropertyChanged("uplink_connection_time");
                Onuplink_connection_timeChanged();
            }
        }
        private Nullable<global::System.DateTime> _uplink_connection_time;
        partial void Onuplink_connection_timeChanging(Nullable<global::System.DateTime> value);
        partial void Onuplink_connection_timeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String application_server_url
        {
            get
            {
                return _application_server_url;
            }
            set
            {
                Onapplication_server_urlChanging(value);
                ReportPropertyChanging("application_server_url");
                // application_server_url, like uplink_url, is stored as any string or null.
                _application_server_url = StructuralObject.SetValidValue(value, true, "application_server_url");
                ReportPropertyChanged("application_server_url");
                Onapplication_server_urlChanged();
            }
        }
        private global::System.String _application_server_url;
        partial void Onapplication_server_urlChanging(global::System.String value);
        partial void Onapplication_server_urlChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String weltador_user
        {
            get
            {
                return _weltador_user;
            }
            set
            {
                Onweltador_userChanging(value);
                ReportPropertyChanging("weltador_user");
                // weltador_user and weltador_password are independent nullable columns, so either
                // can be set or cleared without the other.
                _weltador_user = StructuralObject.SetValidValue(value, true, "weltador_user");
                ReportPropertyChanged("weltador_user");
                Onweltador_userChanged();
            }
        }
        private global::System.String _weltador_user;
        partial void Onweltador_userChanging(global::System.String value);
        partial void Onweltador_userChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String weltador_password
        {
            get
            {
                return _weltador_password;
            }
            set
            {
                Onweltador_passwordChanging(value);
                ReportPropertyChanging("weltador_password");
                _weltador_password = StructuralObject.SetValidValue(value, true, "weltador_password");
                ReportPropertyChanged("weltador_password");
                Onweltador_passwordChanged();
            }
        }
        private global::System.String _weltador_password;
        partial void Onweltador_passwordChanging(global::System.String value);
        partial void Onweltador_passwordChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte[] session_key
        {
            get
            {
                // Read through GetValidValue like the certificate, and null when no session_key is
                // stored.
                return StructuralObject.GetValidValue(_session_key);
            }
            set
            {
                Onsession_keyChanging(value);
                ReportPropertyChanging("session_key");
                _session_key = StructuralObject.SetValidValue(value, true, "session_key");
                ReportPropertyChanged("session_key");
                Onsession_keyChanged();
            }
        }
        private global::System.Byte[] _session_key;
        partial void Onsession_keyChanging(global::System.Byte[] value);
        partial void Onsession_keyChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte[] session_iv
        {
            get
            {
                return StructuralObject.GetValidValue(_session_iv);
            }
            set
            {
                Onsession_ivChanging(value);
                ReportPropertyChanging("session_iv");
                // session_iv is its own column; setting it does not change session_key, and the
                // reverse also holds.
                _session_iv = StructuralObject.SetValidValue(value, true, "session_iv");
                ReportPropertyChanged("session_iv");
                Onsession_ivChanged();
            }
        }
        private global::System.Byte[] _session_iv;
        partial void Onsession_ivChanging(global::System.Byte[] value);
        partial void Onsession_ivChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String service_instance_status
        {
            get
            {
                return _service_instance_status;
            }
            set
            {
                Onservice_instance_statusChanging(value);
                ReportPropertyChanging("service_instance_status");
                // Any string or null is stored, and the setter applies no list of allowed status
                // values.
                _service_instance_status = StructuralObject.SetValidValue(value, true, "service_instance_status");
                ReportPropertyChanged("service_instance_status");
                Onservice_instance_statusChanged();
            }
        }
        private global::System.String _service_instance_status;
        partial void Onservice_instance_statusChanging(global::System.String value);
        partial void Onservice_instance_statusChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String device_approval
        {
            get
            {
                return _device_approval;
            }
            set
            {
                Ondevice_approvalChanging(value);
                ReportPropertyChanging("device_approval");
                // device_approval, like service_instance_status, accepts any string or null.
                _device_approval = StructuralObject.SetValidValue(value, true, "device_approval");
                ReportPropertyChanged("device_approval");
                Ondevice_approvalChanged();
            }
        }
        private global::System.String _device_approval;
        partial void Ondevice_approvalChanging(global::System.String value);
        partial void Ondevice_approvalChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> authentication_block_seconds
        {
            get
            {
                // Duration in the other part of this class is built from this value. For example,
                // 900 gives TimeSpan.FromSeconds(900), fifteen minutes, and null gives a null
                // Duration.
                return _authentication_block_seconds;
            }
            set
            {
                Onauthentication_block_secondsChanging(value);
                ReportPropertyChanging("authentication_block_seconds");
                // No range check is made, so zero or negative seconds are stored as given and come
                // back through Duration as a zero or negative TimeSpan.
                _authentication_block_seconds = StructuralObject.SetValidValue(value, "authentication_block_seconds");
                ReportPropertyChanged("authentication_block_seconds");
                // By the time this hook runs, the field already holds the new value, so Duration
                // read from inside it reflects the change.
                Onauthentication_block_secondsChanged();
            }
        }
        private Nullable<global::System.Int32> _authentication_block_seconds;
        partial void Onauthentication_block_secondsChanging(Nullable<global::System.Int32> value);
        partial void Onauthentication_block_secondsChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> authentication_block_threshold
        {
            get
            {
                // Threshold in the other part returns this value unchanged, so a null here is a
                // null Threshold. The default of 5 there is only a constant and is not applied by
                // this setter.
                return _authentication_block_threshold;
            }
            set
            {
                Onauthentication_block_thresholdChanging(value);
                ReportPropertyChanging("authentication_block_threshold");
                // Stored as given; zero or negative counts are not rejected.
                _authentication_block_threshold = StructuralObject.SetValidValue(value, "authentication_block_threshold");
                ReportPropertyChanged("authentication_block_threshold");
                Onauthentication_block_thresholdChanged();
            }
        }
        private Nullable<global::System.Int32> _authentication_block_threshold;
        partial void Onauthentication_block_thresholdChanging(Nullable<global::System.Int32> value);
        partial void Onauthentication_block_thresholdChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "FK_service_instance_tab_service_order_tab", "service_order_tab")]
        public ServiceOrder service_order_tab
        {
            get
            {
                // Returns the ServiceOrder on the reference found by relationship name and role,
                // or null when nothing is attached. The setter and the reference property below
                // use the same name and role, so all three share one reference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_service_instance_tab_service_order_tab", "service_order_tab").Value;
            }
            // Assigning replaces the related ServiceOrder, and null removes the link; this setter
            // does not write service_order_id.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_service_instance_tab_service_order_tab", "service_order_tab").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ServiceOrder> service_order_tabReference
        {
            get
            {
                // Gives the reference object itself, so callers can load or inspect the link
                // without reading the ServiceOrder.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_service_instance_tab_service_order_tab", "service_order_tab");
            }
            set
            {
                // A null assignment is ignored and leaves the current reference in place; a
                // non-null one initializes this end of the relationship through
                // InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.FK_service_instance_tab_service_order_tab", "service_order_tab", value);
                }
            }
        }

        #endregion

    }
}
