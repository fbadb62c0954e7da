/*
 * Defines an Entity Framework entity keyed by app_name, with a required vendor_id string, optional
 * notes, a Vendor reference and four collections of related CloudAppVersion,
 * InstanceAppDeviceRegister, InstanceAppApprovalConfiguration and UserAuthentication entities.
 * Scalar writes go through SetValidValue and change reporting. Navigation members delegate to the
 * RelationshipManager under fixed association and role names. AppVersions and
 * CloudAppVersion.CloudApp both use the CloudAppVersionCloudApp association, so adding a version
 * to this collection and setting the version's CloudApp act on the same relationship.
 */
namespace Weltador.Cloud.AdminDb
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    [Serializable]
    [DataContract(IsReference=true)]
    [EdmEntityType(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="CloudApp")]
    public class CloudApp : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CloudApp object.
        /// </summary>
        /// <param name="app_name">Initial value of the app_name property.</param>
        /// <param name="vendor_id">Initial value of the vendor_id property.</param>
        public static CloudApp CreateCloudApp(global::System.String app_name, global::System.String vendor_id)
        {
            // Only the two required strings are set; notes stays null until assigned.
            CloudApp cloudApp = new CloudApp();
            cloudApp.app_name = app_name;
            // vendor_id is stored as a plain string. The factory does not populate the Vendor
            // navigation property, and nothing in this class keeps the two in step.
            cloudApp.vendor_id = vendor_id;
            return cloudApp;
        }

        #endregion

        #region Primitive Properties
    
        private string _app_name;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string app_name
        {
            get
            {
                return _app_name;
            }
            set
            {
                // app_name is the key, so the guard keeps repeat assignments of the same name from
                // reporting a key change on a tracked entity.
                if (_app_name != value)
                {
                    ReportPropertyChanging("app_name");
                    _app_name = StructuralObject.SetValidValue(value, false, "app_name");
                    ReportPropertyChanged("app_name");
                }
            }
        }
    
        private string _notes;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string notes
        {
            get
            {
                return _notes;
            }
            set
            {
                ReportPropertyChanging("notes");
                // The true flag allows null, so notes is the one scalar here that can be cleared.
                _notes = StructuralObject.SetValidValue(value, true, "notes");
                ReportPropertyChanged("notes");
            }
        }
    
        private string _vendor_id;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string vendor_id
        {
            get
            {
                return _vendor_id;
            }
            set
            {
                ReportPropertyChanging("vendor_id");
                // Required: a null vendor_id throws a ConstraintException through the false flag,
                // while an empty string is accepted.
                _vendor_id = StructuralObject.SetValidValue(value, false, "vendor_id");
                ReportPropertyChanged("vendor_id");
            }
        }

        #endregion

        #region Navigation Properties
    
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppVendor", "Vendor")]
        public Vendor Vendor
        {
            get
            {
                // This uses the CloudAppVendor association, distinct from
                // CloudAdminManagementVendor, so the Vendor linked here is tracked as a separate
                // relationship.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVendor", "Vendor").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVendor", "Vendor").Value = value;
            }
        }
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<Vendor> VendorReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVendor", "Vendor");
            }
            set
            {
                // Null is ignored and the current reference is kept. A non-null value comes in
                // through InitializeRelatedReference, for example during data contract
                // deserialization.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVendor", "Vendor", value);
                }
            }
        }
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppVersionCloudApp", "CloudAppVersion")]
        public EntityCollection<CloudAppVersion> AppVersions
        {
            get
            {
                // The role CloudAppVersion is the many end of CloudAppVersionCloudApp, and the
                // property name AppVersions plays no part in the lookup.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudApp", "CloudAppVersion");
            }
            set
            {
                // Same rule as the other collection setters: null leaves the existing collection
                // untouched.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CloudAppVersion>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppVersionCloudApp", "CloudAppVersion", value);
                }
            }
        }
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppInstanceAppDeviceDegister", "InstanceAppDeviceDegister")]
        public EntityCollection<InstanceAppDeviceRegister> InstanceAppDeviceDegister
        {
            get
            {
                // The association and role strings are spelled Degister, like the property name,
                // not like the InstanceAppDeviceRegister type. Changing either string without the
                // model breaks the lookup.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<InstanceAppDeviceRegister>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppDeviceDegister", "InstanceAppDeviceDegister");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<InstanceAppDeviceRegister>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppDeviceDegister", "InstanceAppDeviceDegister", value);
                }
            }
        }
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAppInstanceAppApprovalConfiguration", "InstanceAppApprovalConfiguration")]
        public EntityCollection<InstanceAppApprovalConfiguration> InstanceAppApprovalConfiguration
        {
            get
            {
                // Reads the InstanceAppApprovalConfiguration role of the
                // CloudAppInstanceAppApprovalConfiguration association.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<InstanceAppApprovalConfiguration>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppApprovalConfiguration", "InstanceAppApprovalConfiguration");
            }
            set
            {
                // A null assignment is ignored, so this collection cannot be detached by setting
                // it to null.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<InstanceAppApprovalConfiguration>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAppInstanceAppApprovalConfiguration", "InstanceAppApprovalConfiguration", value);
                }
            }
        }
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "FK_user_authentication_app", "user_authentication_tab")]
        public EntityCollection<UserAuthentication> UserAuthentications
        {
            get
            {
                // The property name UserAuthentications differs from the role
                // user_authentication_tab and the association FK_user_authentication_app, and the
                // lookup goes by those strings.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<UserAuthentication>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_app", "user_authentication_tab");
            }
            set
            {
                // Null is ignored, as in the other collection setters.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<UserAuthentication>("Weltador.Cloud.AdminDb.cloudadminModel.FK_user_authentication_app", "user_authentication_tab", value);
                }
            }
        }

        #endregion
    
    }
}
