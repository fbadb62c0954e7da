/*
 * Defines an Entity Framework entity keyed by a string ID. It has a required full name and email,
 * optional allowed_access, vendor_id and weltador_customer_id values, a single Vendor reference
 * and a collection of OrganizationUser entities. Scalar setters go through SetValidValue and the
 * change-reporting pair so that an attached ObjectContext tracks edits. The navigation members
 * store nothing themselves. They ask the entity's RelationshipManager for a reference or
 * collection by a fixed association and role name, so those strings must match the model exactly.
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
    [EdmEntityType(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="CloudAdminManagement")]
    public class CloudAdminManagement : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CloudAdminManagement object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="full_name">Initial value of the full_name property.</param>
        /// <param name="email">Initial value of the email property.</param>
        public static CloudAdminManagement CreateCloudAdminManagement(global::System.String id, global::System.String full_name, global::System.String email)
        {
            // The factory leaves the optional members alone: allowed_access and vendor_id start as
            // null, and weltador_customer_id keeps its field default of "0".
            CloudAdminManagement cloudAdminManagement = new CloudAdminManagement();
            cloudAdminManagement.ID = id;
            cloudAdminManagement.full_name = full_name;
            cloudAdminManagement.email = email;
            return cloudAdminManagement;
        }

        #endregion

        #region Primitive Properties
    
        private string _ID;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // The equality guard stops a repeat assignment of the same key from calling
                // ReportPropertyChanging, which EF refuses for key members of a tracked entity.
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value, false, "ID");
                    ReportPropertyChanged("ID");
                }
            }
        }
    
        private string _full_name;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string full_name
        {
            get
            {
                return _full_name;
            }
            set
            {
                ReportPropertyChanging("full_name");
                // The false flag makes a null full_name throw a ConstraintException; the email
                // setter below follows the same rule.
                _full_name = StructuralObject.SetValidValue(value, false, "full_name");
                ReportPropertyChanged("full_name");
            }
        }
    
        private string _email;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string email
        {
            get
            {
                return _email;
            }
            set
            {
                ReportPropertyChanging("email");
                _email = StructuralObject.SetValidValue(value, false, "email");
                ReportPropertyChanged("email");
            }
        }
    
        /// <summary>
        /// Null is a valid stored value here, so readers must treat a missing allowed_access
        /// separately from zero.
        /// </summary>
        private Nullable<int> _allowed_access;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public Nullable<int> allowed_access
        {
            get
            {
                return _allowed_access;
            }
            set
            {
                ReportPropertyChanging("allowed_access");
                _allowed_access = StructuralObject.SetValidValue(value, "allowed_access");
                ReportPropertyChanged("allowed_access");
            }
        }
    
        private string _vendor_id;
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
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
                // Passing true lets null through, unlike the required strings above. The vendor_id
                // string is set independently of the Vendor navigation property.
                _vendor_id = StructuralObject.SetValidValue(value, true, "vendor_id");
                ReportPropertyChanged("vendor_id");
            }
        }

        /// <summary>
        /// The initializer runs for every new instance, including those the factory builds, so an
        /// entity that never assigns this member carries "0" rather than null.
        /// </summary>
        private string _weltador_customer_id="0";
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string weltador_customer_id
        {
            get
            {
                return _weltador_customer_id;
            }
            set
            {
                ReportPropertyChanging("weltador_customer_id");
                // The true flag permits null, so a caller can still replace the "0" default with
                // null explicitly.
                _weltador_customer_id = StructuralObject.SetValidValue(value, true, "weltador_customer_id");
                ReportPropertyChanged("weltador_customer_id");
            }
        }

        #endregion

        #region Navigation Properties
    
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "CloudAdminManagementVendor", "Vendor")]
        public Vendor Vendor
        {
            get
            {
                // Reads through the EntityReference for the CloudAdminManagementVendor
                // association, so the result reflects whatever relationship state the context
                // holds for the Vendor role.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAdminManagementVendor", "Vendor").Value;
            }
            // Assigning a Vendor sets the relationship through the same EntityReference, and
            // assigning null clears it.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAdminManagementVendor", "Vendor").Value = value;
            }
        }
        [BrowsableAttribute(false)]
        [DataMember()]
        public EntityReference<Vendor> VendorReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAdminManagementVendor", "Vendor");
            }
            set
            {
                // Null is ignored, leaving the existing reference in place. Because the property
                // is a DataMember, the data contract deserializer can hand an EntityReference in
                // through this setter.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CloudAdminManagementVendor", "Vendor", value);
                }
            }
        }
        [XmlIgnore]
        [SoapIgnore]
        [DataMember()]
        [EdmRelationshipNavigationProperty("Weltador.Cloud.AdminDb.cloudadminModel", "FK_CloudAdminManagementOrganizationUser", "organization_user_tab1")]
        public EntityCollection<OrganizationUser> organization_user_tab
        {
            get
            {
                // The role string is organization_user_tab1 while the property is
                // organization_user_tab. The lookup uses the role string, not the property name.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<OrganizationUser>("Weltador.Cloud.AdminDb.cloudadminModel.FK_CloudAdminManagementOrganizationUser", "organization_user_tab1");
            }
            set
            {
                // A null assignment is ignored, so the collection cannot be detached by setting it
                // to null.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<OrganizationUser>("Weltador.Cloud.AdminDb.cloudadminModel.FK_CloudAdminManagementOrganizationUser", "organization_user_tab1", value);
                }
            }
        }

        #endregion
    
    }
}
