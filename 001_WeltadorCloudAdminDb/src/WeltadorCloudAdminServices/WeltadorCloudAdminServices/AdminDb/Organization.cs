/*
 * Maps the Organization entity, keyed by weltador_customer_id, for Entity Framework change
 * tracking. Each scalar setter runs a partial hook, reports the coming change to the tracker,
 * validates and stores the value, reports the finished change and runs a second hook, in that
 * order. Two navigation properties reach the related ServiceOrder and OrganizationUser rows
 * through the relationship manager.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
using System.Runtime.Serialization;


namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Weltador.Cloud.AdminDb.cloudadminModel", Name="Organization")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Organization : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Organization object.
        /// </summary>
        /// <param name="weltador_customer_id">Initial value of the weltador_customer_id property.</param>
        /// <param name="weltador_customer_name">Initial value of the weltador_customer_name property.</param>
        public static Organization CreateOrganization(string weltador_customer_id, string weltador_customer_name)
        {
            // Both strings are required: passing null for either makes SetValidValue throw,
            // because both properties are declared non-nullable.
            Organization organization = new Organization();
            organization.weltador_customer_id = weltador_customer_id;
            organization.weltador_customer_name = weltador_customer_name;
            return organization;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String weltador_customer_id
        {
            get
            {
                return _weltador_customer_id;
            }
            set
            {
                // The equality check means that assigning the key its current value sends no
                // notifications; only a real change reaches the tracker.
                if (_weltador_customer_id != value)
                {
                    // The hook names do not match the property name. With no implementing partial
                    // part, C# removes these calls altogether.
                    Onifs_customer_idChanging(value);
                    // ReportPropertyChanging has to run before the field is overwritten so the
                    // tracker can record the original value; ReportPropertyChanged then marks the
                    // property as modified.
                    ReportPropertyChanging("weltador_customer_id");
                    // Passing false marks the value as non-nullable, so a null throws here before
                    // the field changes and the old value is kept.
                    _weltador_customer_id = StructuralObject.SetValidValue(value, false, "weltador_customer_id");
                    ReportPropertyChanged("weltador_customer_id");
                    Onifs_customer_idChanged();
                }
            }
        }
        private global::System.String _weltador_customer_id;
        partial void Onifs_customer_idChanging(global::System.String value);
        partial void Onifs_customer_idChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String weltador_customer_name
        {
            get
            {
                return _weltador_customer_name;
            }
            set
            {
                // Unlike the key, this setter has no equality check, so assigning the same name
                // again still raises both notifications and both hooks.
                Onifs_customer_nameChanging(value);
                ReportPropertyChanging("weltador_customer_name");
                _weltador_customer_name = StructuralObject.SetValidValue(value, false, "weltador_customer_name");
                ReportPropertyChanged("weltador_customer_name");
                Onifs_customer_nameChanged();
            }
        }
        private global::System.String _weltador_customer_name;
        partial void Onifs_customer_nameChanging(global::System.String value);
        partial void Onifs_customer_nameChanged();

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "OrganizationServiceOrder", "ServiceOrder")]
        public EntityCollection<ServiceOrder> Customers
        {
            get
            {
                // The relationship and role strings must match the model's
                // OrganizationServiceOrder association exactly. The collection is filled by lazy
                // loading or an explicit Load while the entity is attached.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.OrganizationServiceOrder", "ServiceOrder");
            }
            set
            {
                // Assigning null is silently ignored and leaves the current collection in place; a
                // non-null collection is attached as this entity's end of the association.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ServiceOrder>("Weltador.Cloud.AdminDb.cloudadminModel.OrganizationServiceOrder", "ServiceOrder", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Weltador.Cloud.AdminDb.cloudadminModel", "FK_OrganizationOrganizationUser", "organization_user_tab1")]
        public EntityCollection<OrganizationUser> organization_user_tab
        {
            get
            {
                // Follows the same pattern as Customers, but over FK_OrganizationOrganizationUser,
                // where the target role is named organization_user_tab1.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<OrganizationUser>("Weltador.Cloud.AdminDb.cloudadminModel.FK_OrganizationOrganizationUser", "organization_user_tab1");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<OrganizationUser>("Weltador.Cloud.AdminDb.cloudadminModel.FK_OrganizationOrganizationUser", "organization_user_tab1", value);
                }
            }
        }

        #endregion

    }
}
