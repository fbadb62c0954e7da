/*
 * Maps one CustomerAppInfo row onto an Entity Framework EntityObject. Its composite key is
 * service_instance_id, app_name and version, and it has five more non-nullable columns:
 * service_order_id, cloud_installation_id and three Boolean flags. Every setter runs the same
 * sequence: partial Changing hook, ReportPropertyChanging, validated write, ReportPropertyChanged,
 * partial Changed hook. This keeps the change tracker informed of each edit. The three key setters
 * skip the sequence when the value is unchanged; the other five always run it. The class carries
 * no navigation properties.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="CustomerAppInfo")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class CustomerAppInfo : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CustomerAppInfo object.
        /// </summary>
        /// <param name="service_instance_id">Initial value of the service_instance_id property.</param>
        /// <param name="app_name">Initial value of the app_name property.</param>
        /// <param name="version">Initial value of the version property.</param>
        /// <param name="service_order_id">Initial value of the service_order_id property.</param>
        /// <param name="cloud_installation_id">Initial value of the cloud_installation_id property.</param>
        /// <param name="enabled">Initial value of the enabled property.</param>
        /// <param name="admin_enabled">Initial value of the admin_enabled property.</param>
        /// <param name="mandatory_tfa">Initial value of the mandatory_tfa property.</param>
        public static CustomerAppInfo CreateCustomerAppInfo(global::System.Int32 service_instance_id, global::System.String app_name, global::System.String version, global::System.Int32 service_order_id, global::System.String cloud_installation_id, global::System.Boolean enabled, global::System.Boolean admin_enabled, global::System.Boolean mandatory_tfa)
        {
            // Sets all eight non-nullable scalars, so this factory cannot build a row with a
            // column left unset. A null app_name, version or cloud_installation_id throws in its
            // setter. Ids of 0 and flags of false match the defaults already in the fields; for
            // service_instance_id, the key guard then skips the hooks entirely.
            CustomerAppInfo customerAppInfo = new CustomerAppInfo();
            customerAppInfo.service_instance_id = service_instance_id;
            customerAppInfo.app_name = app_name;
            customerAppInfo.version = version;
            customerAppInfo.service_order_id = service_order_id;
            customerAppInfo.cloud_installation_id = cloud_installation_id;
            customerAppInfo.enabled = enabled;
            customerAppInfo.admin_enabled = admin_enabled;
            customerAppInfo.mandatory_tfa = mandatory_tfa;
            return customerAppInfo;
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
                // Entity identity depends on all three key parts. For example, (5, "crm", "1.0")
                // and (5, "crm", "1.1") are two separate entities, while two instances that agree
                // on all three are treated as the same entity.
                if (_service_instance_id != value)
                {
                    Onservice_instance_idChanging(value);
                    // Entity Framework refuses to change this key part on an entity already
                    // attached in a state other than Added.
                    ReportPropertyChanging("service_instance_id");
                    _service_instance_id = StructuralObject.SetValidValue(value, "service_instance_id");
                    ReportPropertyChanged("service_instance_id");
                    Onservice_instance_idChanged();
                }
            }
        }
        private global::System.Int32 _service_instance_id;
        partial void Onservice_instance_idChanging(global::System.Int32 value);
        partial void Onservice_instance_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String app_name
        {
            get
            {
                return _app_name;
            }
            set
            {
                // String != compares ordinally and case-sensitively, so changing "Crm" to "crm"
                // counts as a change and raises the notifications.
                if (_app_name != value)
                {
                    Onapp_nameChanging(value);
                    ReportPropertyChanging("app_name");
                    // The false argument rejects null with a ConstraintException; an empty string
                    // still passes.
                    _app_name = StructuralObject.SetValidValue(value, false, "app_name");
                    ReportPropertyChanged("app_name");
                    Onapp_nameChanged();
                }
            }
        }
        private global::System.String _app_name;
        partial void Onapp_nameChanging(global::System.String value);
        partial void Onapp_nameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String version
        {
            get
            {
                return _version;
            }
            set
            {
                // Because version is part of the key, recording a different version for the same
                // instance and app means a different entity, not an edit of the existing one.
                if (_version != value)
                {
                    OnversionChanging(value);
                    ReportPropertyChanging("version");
                    _version = StructuralObject.SetValidValue(value, false, "version");
                    ReportPropertyChanged("version");
                    OnversionChanged();
                }
            }
        }
        private global::System.String _version;
        partial void OnversionChanging(global::System.String value);
        partial void OnversionChanged();
    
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
                // There is no equality guard on this non-key column, so reassigning the same
                // service_order_id still reports a change.
                Onservice_order_idChanging(value);
                ReportPropertyChanging("service_order_id");
                _service_order_id = StructuralObject.SetValidValue(value, "service_order_id");
                ReportPropertyChanged("service_order_id");
                Onservice_order_idChanged();
            }
        }
        /// <summary>
        /// Backing field for service_order_id; all writes are meant to go through the setter so the
        /// tracker sees them.
        /// </summary>
        private global::System.Int32 _service_order_id;
        partial void Onservice_order_idChanging(global::System.Int32 value);
        partial void Onservice_order_idChanged();
    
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
                // A null cloud_installation_id throws before the field is overwritten; only null
                // is checked, not emptiness or format.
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
        public global::System.Boolean enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                OnenabledChanging(value);
                ReportPropertyChanging("enabled");
                // The Boolean is stored as given. Without a guard, setting enabled to the value it
                // already has still raises both notifications.
                _enabled = StructuralObject.SetValidValue(value, "enabled");
                ReportPropertyChanged("enabled");
                OnenabledChanged();
            }
        }
        private global::System.Boolean _enabled;
        partial void OnenabledChanging(global::System.Boolean value);
        partial void OnenabledChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean admin_enabled
        {
            get
            {
                return _admin_enabled;
            }
            set
            {
                Onadmin_enabledChanging(value);
                ReportPropertyChanging("admin_enabled");
                // enabled and admin_enabled are independent columns; nothing in this class derives
                // one from the other or checks them together.
                _admin_enabled = StructuralObject.SetValidValue(value, "admin_enabled");
                ReportPropertyChanged("admin_enabled");
                Onadmin_enabledChanged();
            }
        }
        private global::System.Boolean _admin_enabled;
        partial void Onadmin_enabledChanging(global::System.Boolean value);
        partial void Onadmin_enabledChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean mandatory_tfa
        {
            get
            {
                return _mandatory_tfa;
            }
            set
            {
                Onmandatory_tfaChanging(value);
                ReportPropertyChanging("mandatory_tfa");
                // Stored the same way as the other flags, with the notification sequence running
                // on every assignment.
                _mandatory_tfa = StructuralObject.SetValidValue(value, "mandatory_tfa");
                ReportPropertyChanged("mandatory_tfa");
                Onmandatory_tfaChanged();
            }
        }
        private global::System.Boolean _mandatory_tfa;
        /// <summary>
        /// Optional partial hooks for mandatory_tfa; they have an effect only if some part of the
        /// class implements them.
        /// </summary>
        partial void Onmandatory_tfaChanging(global::System.Boolean value);
        partial void Onmandatory_tfaChanged();

        #endregion

    }
}
