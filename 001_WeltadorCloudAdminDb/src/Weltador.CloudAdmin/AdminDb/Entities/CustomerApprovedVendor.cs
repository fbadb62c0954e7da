/*
 * Maps one CustomerApprovedVendor row onto an Entity Framework EntityObject. The row pairs a
 * service_order_id with a vendor_id, and the two together form the entity key. Both setters ignore
 * an assignment of the current value; on a real change they run the hook and notification sequence
 * so the tracker sees it. The Vendor navigation properties reach the related Vendor entity through
 * the relationship manager, using the CustomerApprovedVendorVendor association.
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
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="CustomerApprovedVendor")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class CustomerApprovedVendor : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CustomerApprovedVendor object.
        /// </summary>
        /// <param name="service_order_id">Initial value of the service_order_id property.</param>
        /// <param name="vendor_id">Initial value of the vendor_id property.</param>
        public static CustomerApprovedVendor CreateCustomerApprovedVendor(global::System.Int32 service_order_id, global::System.String vendor_id)
        {
            // Both columns are key columns, so these two arguments alone make a complete row. A
            // null vendor_id throws in its setter.
            CustomerApprovedVendor customerApprovedVendor = new CustomerApprovedVendor();
            customerApprovedVendor.service_order_id = service_order_id;
            customerApprovedVendor.vendor_id = vendor_id;
            return customerApprovedVendor;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 service_order_id
        {
            get
            {
                return _service_order_id;
            }
            set
            {
                // Two instances with the same pair, such as order 12 with vendor "v1", share one
                // entity key, so a context treats them as a single entity. Changing either part on
                // an attached, non-Added entity is rejected by the framework.
                if (_service_order_id != value)
                {
                    Onservice_order_idChanging(value);
                    ReportPropertyChanging("service_order_id");
                    _service_order_id = StructuralObject.SetValidValue(value, "service_order_id");
                    ReportPropertyChanged("service_order_id");
                    Onservice_order_idChanged();
                }
            }
        }
        private global::System.Int32 _service_order_id;
        partial void Onservice_order_idChanging(global::System.Int32 value);
        partial void Onservice_order_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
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
                if (_vendor_id != value)
                {
                    Onvendor_idChanging(value);
                    ReportPropertyChanging("vendor_id");
                    // The false argument makes a null vendor_id throw a ConstraintException;
                    // comparison and storage are exact, with no trimming or case folding.
                    _vendor_id = StructuralObject.SetValidValue(value, false, "vendor_id");
                    ReportPropertyChanged("vendor_id");
                    Onvendor_idChanged();
                }
            }
        }
        private global::System.String _vendor_id;
        partial void Onvendor_idChanging(global::System.String value);
        partial void Onvendor_idChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "CustomerApprovedVendorVendor", "Vendor")]
        public Vendor Vendor
        {
            get
            {
                // Value is null when no Vendor is linked or when the link has not been loaded yet.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CustomerApprovedVendorVendor", "Vendor").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CustomerApprovedVendorVendor", "Vendor").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Vendor> VendorReference
        {
            get
            {
                // Returns the EntityReference itself, so callers can call Load or check IsLoaded.
                // The association and role names must match those used by the Vendor property.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CustomerApprovedVendorVendor", "Vendor");
            }
            set
            {
                // A null assignment is ignored and the current reference is kept; a non-null one
                // is installed through InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Vendor>("Weltador.Cloud.AdminDb.cloudadminModel.CustomerApprovedVendorVendor", "Vendor", value);
                }
            }
        }

        #endregion

    }
}
