/*
 * Maps a row that ties user_id, device_id, status and client details to an app on a service
 * instance, keyed by an integer id. It also holds required creation fields and nullable update and
 * mail timestamps. Setters follow the shared order: partial hook, change report, validation and
 * assignment, completion report, second hook. Alongside the scalar service_instance_id and
 * app_name, two references link the row to a ServiceInstance and a CloudApp through the
 * relationship manager.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="InstanceAppDeviceRegister")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class InstanceAppDeviceRegister : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new InstanceAppDeviceRegister object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="service_instance_id">Initial value of the service_instance_id property.</param>
        /// <param name="app_name">Initial value of the app_name property.</param>
        /// <param name="user_id">Initial value of the user_id property.</param>
        /// <param name="device_id">Initial value of the device_id property.</param>
        /// <param name="status">Initial value of the status property.</param>
        /// <param name="created">Initial value of the created property.</param>
        /// <param name="created_by">Initial value of the created_by property.</param>
        /// <param name="client_platform">Initial value of the client_platform property.</param>
        /// <param name="client_information">Initial value of the client_information property.</param>
        public static InstanceAppDeviceRegister CreateInstanceAppDeviceRegister(global::System.Int32 id, global::System.Int32 service_instance_id, global::System.String app_name, global::System.String user_id, global::System.String device_id, global::System.String status, global::System.DateTime created, global::System.String created_by, global::System.String client_platform, global::System.String client_information)
        {
            // The factory sets every non-nullable property. updated, updated_by,
            // registration_mail_sent and rejection_mail_sent stay null until set.
            InstanceAppDeviceRegister instanceappdeviceregister = new InstanceAppDeviceRegister();
            instanceappdeviceregister.id = id;
            instanceappdeviceregister.service_instance_id = service_instance_id;
            instanceappdeviceregister.app_name = app_name;
            instanceappdeviceregister.user_id = user_id;
            instanceappdeviceregister.device_id = device_id;
            instanceappdeviceregister.status = status;
            instanceappdeviceregister.created = created;
            instanceappdeviceregister.created_by = created_by;
            instanceappdeviceregister.client_platform = client_platform;
            instanceappdeviceregister.client_information = client_information;
            return instanceappdeviceregister;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id
        {
            get
            {
                return _id;
            }
            set
            {
                // id is the only setter on this entity with an equality check, so reassigning the
                // current key sends no notifications.
                if (_id != value)
                {
                    OnidChanging(value);
                    ReportPropertyChanging("id");
                    // The Int32 overload does no null check, since an int cannot be null.
                    _id = StructuralObject.SetValidValue(value, "id");
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        private global::System.Int32 _id;
        partial void OnidChanging(global::System.Int32 value);
        partial void OnidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_instance_id
        {
            get
            {
                return _service_instance_id;
            }
            set
            {
                // There is no equality check here: assigning the current value still raises both
                // notifications and runs both hooks.
                Onservice_instance_idChanging(value);
                ReportPropertyChanging("service_instance_id");
                _service_instance_id = StructuralObject.SetValidValue(value, "service_instance_id");
                ReportPropertyChanged("service_instance_id");
                Onservice_instance_idChanged();
            }
        }
        private global::System.Int32 _service_instance_id;
        partial void Onservice_instance_idChanging(global::System.Int32 value);
        partial void Onservice_instance_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String app_name
        {
            get
            {
                return _app_name;
            }
            set
            {
                Onapp_nameChanging(value);
                ReportPropertyChanging("app_name");
                // Passing false makes app_name required; a null throws before the field changes,
                // so the previous value survives a failed assignment.
                _app_name = StructuralObject.SetValidValue(value, false, "app_name");
                ReportPropertyChanged("app_name");
                Onapp_nameChanged();
            }
        }
        private global::System.String _app_name;
        partial void Onapp_nameChanging(global::System.String value);
        partial void Onapp_nameChanged();
    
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
                Onuser_idChanging(value);
                ReportPropertyChanging("user_id");
                // user_id, device_id, status, created_by, client_platform and client_information
                // all use this same non-null rule.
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
        public global::System.String device_id
        {
            get
            {
                return _device_id;
            }
            set
            {
                Ondevice_idChanging(value);
                ReportPropertyChanging("device_id");
                _device_id = StructuralObject.SetValidValue(value, false, "device_id");
                ReportPropertyChanged("device_id");
                Ondevice_idChanged();
            }
        }
        private global::System.String _device_id;
        partial void Ondevice_idChanging(global::System.String value);
        partial void Ondevice_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String status
        {
            get
            {
                return _status;
            }
            set
            {
                OnstatusChanging(value);
                ReportPropertyChanging("status");
                // status is a plain string at this layer; this code enforces no set of allowed
                // values beyond non-null.
                _status = StructuralObject.SetValidValue(value, false, "status");
                ReportPropertyChanged("status");
                OnstatusChanged();
            }
        }
        private global::System.String _status;
        partial void OnstatusChanging(global::System.String value);
        partial void OnstatusChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime created
        {
            get
            {
                return _created;
            }
            set
            {
                OncreatedChanging(value);
                ReportPropertyChanging("created");
                // created is a non-nullable DateTime; on an object not built by the factory it
                // starts at DateTime.MinValue.
                _created = StructuralObject.SetValidValue(value, "created");
                ReportPropertyChanged("created");
                OncreatedChanged();
            }
        }
        private global::System.DateTime _created;
        partial void OncreatedChanging(global::System.DateTime value);
        partial void OncreatedChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String created_by
        {
            get
            {
                return _created_by;
            }
            set
            {
                Oncreated_byChanging(value);
                ReportPropertyChanging("created_by");
                _created_by = StructuralObject.SetValidValue(value, false, "created_by");
                ReportPropertyChanged("created_by");
                Oncreated_byChanged();
            }
        }
        private global::System.String _created_by;
        partial void Oncreated_byChanging(global::System.String value);
        partial void Oncreated_byChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> updated
        {
            get
            {
                return _updated;
            }
            set
            {
                OnupdatedChanging(value);
                ReportPropertyChanging("updated");
                // The Nullable<DateTime> overload accepts null, which leaves the column empty.
                _updated = StructuralObject.SetValidValue(value, "updated");
                ReportPropertyChanged("updated");
                OnupdatedChanged();
            }
        }
        private Nullable<global::System.DateTime> _updated;
        partial void OnupdatedChanging(Nullable<global::System.DateTime> value);
        partial void OnupdatedChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String updated_by
        {
            get
            {
                return _updated_by;
            }
            set
            {
                Onupdated_byChanging(value);
                ReportPropertyChanging("updated_by");
                // Passing true lets updated_by be null, matching its IsNullable=true mapping.
                _updated_by = StructuralObject.SetValidValue(value, true, "updated_by");
                ReportPropertyChanged("updated_by");
                Onupdated_byChanged();
            }
        }
        private global::System.String _updated_by;
        partial void Onupdated_byChanging(global::System.String value);
        partial void Onupdated_byChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> registration_mail_sent
        {
            get
            {
                return _registration_mail_sent;
            }
            set
            {
                Onregistration_mail_sentChanging(value);
                ReportPropertyChanging("registration_mail_sent");
                // A nullable timestamp: null leaves the column empty, and any DateTime is stored
                // as given.
                _registration_mail_sent = StructuralObject.SetValidValue(value, "registration_mail_sent");
                ReportPropertyChanged("registration_mail_sent");
                Onregistration_mail_sentChanged();
            }
        }
        private Nullable<global::System.DateTime> _registration_mail_sent;
        partial void Onregistration_mail_sentChanging(Nullable<global::System.DateTime> value);
        partial void Onregistration_mail_sentChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> rejection_mail_sent
        {
            get
            {
                return _rejection_mail_sent;
            }
            set
            {
                Onrejection_mail_sentChanging(value);
                ReportPropertyChanging("rejection_mail_sent");
                // Follows the same nullable rule as registration_mail_sent.
                _rejection_mail_sent = StructuralObject.SetValidValue(value, "rejection_mail_sent");
                ReportPropertyChanged("rejection_mail_sent");
                Onrejection_mail_sentChanged();
            }
        }
        private Nullable<global::System.DateTime> _rejection_mail_sent;
        partial void Onrejection_mail_sentChanging(Nullable<global::System.DateTime> value);
        partial void Onrejection_mail_sentChanged();
    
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
                // client_platform is required, unlike the nullable update and mail fields above
                // it.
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
        public global::System.String client_information
        {
            get
            {
                return _client_information;
            }
            set
            {
                Onclient_informationChanging(value);
                ReportPropertyChanging("client_information");
                // client_information is required as well; a null throws and the old value is kept.
                _client_information = StructuralObject.SetValidValue(value, false, "client_information");
                ReportPropertyChanged("client_information");
                Onclient_informationChanged();
            }
        }
        private global::System.String _client_information;
        partial void Onclient_informationChanging(global::System.String value);
        partial void Onclient_informationChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "ServiceInstanceInstanceAppDeviceDegister", "ServiceInstance")]
        public ServiceInstance ServiceInstance
        {
            get
            {
                // The association string must match the model exactly as spelled, with
                // ServiceInstance as the target role. The result is null when no related row
                // exists and is lazily loaded on an attached entity.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.ServiceInstanceInstanceAppDeviceDegister", "ServiceInstance").Value;
            }
            // Assigning a ServiceInstance relinks this row; assigning null removes the
            // relationship and does not delete the instance.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.ServiceInstanceInstanceAppDeviceDegister", "ServiceInstance").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ServiceInstance> ServiceInstanceReference
        {
            get
            {
                // Returns the EntityReference so callers can test IsLoaded, call Load or read the
                // related EntityKey without loading the object.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.ServiceInstanceInstanceAppDeviceDegister", "ServiceInstance");
            }
            set
            {
                // Assigning null is ignored; a non-null reference is attached as this entity's end
                // of the association.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.ServiceInstanceInstanceAppDeviceDegister", "ServiceInstance", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppInstanceAppDeviceDegister", "CloudApp")]
        public CloudApp CloudApp
        {
            get
            {
                // Uses the same pattern over the CloudAppInstanceAppDeviceDegister association and
                // returns the related CloudApp, or null when none is linked.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppDeviceDegister", "CloudApp").Value;
            }
            // Assigning null removes the link to the CloudApp without deleting that app.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppDeviceDegister", "CloudApp").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<CloudApp> CloudAppReference
        {
            get
            {
                // Exposes the CloudApp EntityReference for explicit loading or key inspection.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppDeviceDegister", "CloudApp");
            }
            set
            {
                // Assigning null leaves the current reference in place; only a non-null reference
                // is attached.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppDeviceDegister", "CloudApp", value);
                }
            }
        }

        #endregion

    }
}
