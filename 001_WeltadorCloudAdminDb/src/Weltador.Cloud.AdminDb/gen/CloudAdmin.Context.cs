/*
 * Entity classes for the cloudadmin model: UserAuthentication, with a four-part key, and Vendor.
 * Each scalar property keeps its value in a private field and wraps writes in
 * ReportPropertyChanging and ReportPropertyChanged so the owning ObjectContext can track the
 * change, while StructuralObject.SetValidValue checks the value on the way in. Navigation
 * properties hold no fields of their own; they read and write through the RelationshipManager,
 * naming the relationship and target role as strings that must match the model. The attributes tie
 * each class and property to the model's type names and mark them for data-contract serialization.
 */
namespace Weltador.Cloud.AdminDb {
    using System;
    using System.ComponentModel;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// The entity key is service_instance_id, app_name, user_id and device_id together, so there is
    /// one row per service instance, app, user and device.
    /// </summary>
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName = "Weltador.Cloud.AdminDb.cloudadminModel", Name = "UserAuthentication")]
    [DataContractAttribute(IsReference = true)]
    public class UserAuthentication : EntityObject {
        /// <summary>
        /// Fills all six non-nullable properties through their setters, so a null string or a null
        /// secret fails here rather than at save time.
        /// </summary>
        public static UserAuthentication CreateUserAuthentication(int service_instance_id, string app_name, string user_id, string device_id, global::System.DateTime created, byte[] secret) {
            return new UserAuthentication() { service_instance_id = service_instance_id, app_name = app_name, user_id = user_id, device_id = device_id, created = created, secret = secret };
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public int service_instance_id {
            get {
                return _service_instance_id;
            }
            set {
                // Change events fire only when the value differs, so assigning the same id twice
                // reports nothing.
                if ((_service_instance_id != value)) {
                    this.ReportPropertyChanging("service_instance_id");
                    _service_instance_id = StructuralObject.SetValidValue(value, "service_instance_id");
                    this.ReportPropertyChanged("service_instance_id");
                }
            }
        }
        /// <summary>
        /// Starts at 0 until the factory or the setter assigns a value.
        /// </summary>
        private int _service_instance_id;
        #region Primitive Properties
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public string app_name {
            get {
                return _app_name;
            }
            set {
                // String != compares by value, so reassigning equal text reports no change.
                if ((_app_name != value)) {
                    this.ReportPropertyChanging("app_name");
                    // The false argument marks the column as not nullable, so a null name is
                    // rejected when it is assigned.
                    _app_name = StructuralObject.SetValidValue(value, false, "app_name");
                    this.ReportPropertyChanged("app_name");
                }
            }
        }
        private string _app_name;
        /// <summary>
        /// user_id and device_id follow the same pattern as app_name: they are compared by value
        /// and must not be null.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public string user_id {
            get {
                return _user_id;
            }
            set {
                if ((_user_id != value)) {
                    this.ReportPropertyChanging("user_id");
                    _user_id = StructuralObject.SetValidValue(value, false, "user_id");
                    this.ReportPropertyChanged("user_id");
                }
            }
        }
        private string _user_id;
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public string device_id {
            get {
                return _device_id;
            }
            set {
                if ((_device_id != value)) {
                    this.ReportPropertyChanging("device_id");
                    _device_id = StructuralObject.SetValidValue(value, false, "device_id");
                    this.ReportPropertyChanged("device_id");
                }
            }
        }
        private string _device_id;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.DateTime created {
            get {
                return _created;
            }
            set {
                // Unlike the key setters, there is no equality check here, so every assignment
                // reports a change even when the time is the same.
                this.ReportPropertyChanging("created");
                _created = StructuralObject.SetValidValue(value, "created");
                this.ReportPropertyChanged("created");
            }
        }
        private global::System.DateTime _created;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public byte[] secret {
            get {
                // Read through StructuralObject.GetValidValue, whereas the other getters return
                // their field directly.
                return StructuralObject.GetValidValue(_secret);
            }
            set {
                this.ReportPropertyChanging("secret");
                // Null is rejected, as it is for the key strings.
                _secret = StructuralObject.SetValidValue(value, false, "secret");
                this.ReportPropertyChanged("secret");
            }
        }
        private byte[] _secret;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// Value is the CloudApp that the relationship manager holds for this role, or null when
        /// none is set or loaded.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "FK_user_authentication_app", "CloudApp")]
        public CloudApp CloudApp {
            get {
                // The relationship is looked up by its full name, which is the model namespace
                // plus the foreign-key name; the role CloudApp names the far end.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_app", "CloudApp").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_app", "CloudApp").Value = value;
            }
        }
        /// <summary>
        /// Exposes the reference object itself, for example for Load or EntityKey. The setter
        /// ignores null and otherwise hands the reference to InitializeRelatedReference.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<CloudApp> CloudAppReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_app", "CloudApp");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_app", "CloudApp", value);
                }
            }
        }
        /// <summary>
        /// Same pattern as CloudApp, over the service-instance relationship.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "FK_user_authentication_service_instance", "ServiceInstance")]
        public ServiceInstance ServiceInstance {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_service_instance", "ServiceInstance").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_service_instance", "ServiceInstance").Value = value;
            }
        }
        /// <summary>
        /// Null assignments are ignored, so assigning null leaves the existing reference in place.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ServiceInstance> ServiceInstanceReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_service_instance", "ServiceInstance");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ServiceInstance>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_service_instance", "ServiceInstance", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Keyed by vendor_id alone; a vendor reaches three related collections of administrators, apps
    /// and approved-vendor entries.
    /// </summary>
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="Vendor")]
    [DataContractAttribute(IsReference=true)]
    public class Vendor : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Vendor object.
        /// </summary>
        /// <param name="vendor_id">Initial value of the vendor_id property.</param>
        /// <param name="name">Initial value of the name property.</param>
        public static Vendor CreateVendor(global::System.String vendor_id, global::System.String name)
        {
            // Assigns through the setters, so a null vendor_id or name is rejected here.
            Vendor vendor = new Vendor();
            vendor.vendor_id = vendor_id;
            vendor.name = name;
            return vendor;
        }
        #endregion
        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String vendor_id
        {
            get
            {
                return _vendor_id;
            }
            set
            {
                // Only a different id raises the change events.
                if (_vendor_id != value)
                {
                    ReportPropertyChanging("vendor_id");
                    _vendor_id = StructuralObject.SetValidValue(value, false, "vendor_id");
                    ReportPropertyChanged("vendor_id");
                }
            }
        }
        private global::System.String _vendor_id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String name
        {
            get
            {
                return _name;
            }
            set
            {
                // Reports a change on every assignment, even of equal text.
                ReportPropertyChanging("name");
                _name = StructuralObject.SetValidValue(value, false, "name");
                ReportPropertyChanged("name");
            }
        }
        private global::System.String _name;
        #endregion
        #region Navigation Properties

        /// <summary>
        /// Each get returns the relationship manager's collection for this role, and adding an
        /// administrator to it relates that administrator to this vendor.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAdminManagementVendor", "CloudAdminManagement")]
        public EntityCollection<CloudAdminManagement> CloudAdministrators
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CloudAdminManagement>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAdminManagementVendor", "CloudAdminManagement");
            }
            // A null collection is ignored; any other is handed to InitializeRelatedCollection for
            // this role.
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CloudAdminManagement>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAdminManagementVendor", "CloudAdminManagement", value);
                }
            }
        }

        /// <summary>
        /// Named CloudApp, but it holds a collection of this vendor's apps, not a single app.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppVendor", "CloudApp")]
        public EntityCollection<CloudApp> CloudApp
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVendor", "CloudApp");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CloudApp>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVendor", "CloudApp", value);
                }
            }
        }

        /// <summary>
        /// Same pattern for approved-vendor entries. XmlIgnore and SoapIgnore keep it out of XML
        /// and SOAP serialization, while DataMember keeps it in data contracts.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "CustomerApprovedVendorVendor", "CustomerApprovedVendor")]
        public EntityCollection<CustomerApprovedVendor> CustomerApprovedVendor
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CustomerApprovedVendor>("Weltador.Cloud.AdminDb.cloudadminModel.CustomerApprovedVendorVendor", "CustomerApprovedVendor");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CustomerApprovedVendor>("Weltador.Cloud.AdminDb.cloudadminModel.CustomerApprovedVendorVendor", "CustomerApprovedVendor", value);
                }
            }
        }

        #endregion
    }
    
}
